namespace Flight.Sdk
{
    /// <summary>
    /// Page codes of the usage events the stock-option windows send (CbasCenter.SendCbas takes them
    /// as the event id); distinct values chosen here, as none are known.
    /// </summary>
    public enum PageId
    {
        股票期权登录窗口 = 9001,
        股票期权交易窗口 = 9002,
    }
}
