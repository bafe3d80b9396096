namespace Privotec.Core
{
    /// <summary>
    /// The order of a sorted quote request. <see cref="desc"/> and <see cref="ASC"/> are the
    /// names the request builders use for the same two orders.
    /// </summary>
    public enum SortOrder
    {
        None,
        Ascending,
        Descending,
        ASC = Ascending,
        desc = Descending,
    }
}
