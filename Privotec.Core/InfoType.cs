namespace Privotec.Core
{
    /// <summary>
    /// Kinds of information (news) lists a security can be asked for.
    /// </summary>
    public enum InfoType
    {
        macro,
        environment,
        newsletterbig
    }
}
