namespace Privotec.Core
{
    /// <summary>
    /// The kind of a security-name table. The request side names them realtime, basic and
    /// history; the local store names the base table CommonData and the day's additions
    /// DiffDataAdd, which are the same kinds.
    /// </summary>
    public enum StockNameDataTag
    {
        basic,
        realtime,
        history,
        CommonData = basic,
        DiffDataAdd = realtime,
    }
}
