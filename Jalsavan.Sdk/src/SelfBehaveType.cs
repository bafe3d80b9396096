namespace Jalsavan.Sdk
{
    /// <summary>
    /// A watch-list edit queued until it reaches the cloud (SelfStockEventInfo.Behave).
    /// </summary>
    public enum SelfBehaveType
    {
        Add,
        Remove,
        Move,
    }
}
