namespace Privotec.Core
{
    /// <summary>
    /// How much of a security-name table a reply holds: all of it, the changes since the client's
    /// version (IncrData), or nothing new (mini; IncrDataClear in the local store).
    /// </summary>
    public enum StockNameSize
    {
        full,
        diff,
        mini,
        IncrData = diff,
        IncrDataClear = mini,
    }
}
