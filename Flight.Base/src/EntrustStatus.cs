namespace Flight.Base
{
    /// <summary>
    /// 转账委托状态. The counters name the same states differently; each name is joined to one value.
    /// </summary>
    public enum EntrustStatus
    {
        Other = 0,
        Success = 1, Accept = 1, Accepted = 1, Complete = 1,
        Fail = 2, Failed = 2, Rejected = 2,
        Enter = 3,
        Uncomfirmed = 4,
    }
}
