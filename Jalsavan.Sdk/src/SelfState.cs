namespace Jalsavan.Sdk
{
    /// <summary>
    /// Where a queued watch-list edit stands in its upload (SelfStockEventInfo.state).
    /// </summary>
    public enum SelfState
    {
        None,
        Requesting,
        RequestSucceeded,
        RequestFailed,
    }
}
