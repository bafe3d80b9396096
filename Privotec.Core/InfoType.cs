namespace Privotec.Core
{
    /// <summary>
    /// Kinds of information (news) lists a security can be asked for.
    /// </summary>
    public enum InfoType
    {
        macro,
        environment,
        newsletterbig,

        /// <summary>The tree of the info kinds, asked for with no security.</summary>
        info_tree
    }
}
