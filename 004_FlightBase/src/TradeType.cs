namespace Flight.Base
{
    /// <summary>
    /// 委托来源
    /// </summary>
    public enum TradeType
    {
    }
}
