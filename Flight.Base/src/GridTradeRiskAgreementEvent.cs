namespace Flight.Base
{
    /// <summary>
    /// 如果更改了网格交易风险协议内容，则需要通知
    /// 观察者模式通知
    /// </summary>
    public class GridTradeRiskAgreementEvent
    {

    }

}
