using System;
using System.Collections.Generic;
using Flight.Base;
namespace Flight.TradeCore
{
    /// <summary>
    /// Option trading calls: send, cancel and list exercise orders, query option trade cost, and
    /// send and list quote requests. Changes to exercise orders are pushed through
    /// OnExecOrderChanged rather than returned.
    /// </summary>
    public interface IOptTradeAdapter
    {
        ResultInfo<string> SendExecOrder(SendExecOrderArg arg);

        ResultInfo CancelExecOrder(CancelExecOrderArg arg);

        ResultInfo<List<ExecOrderInfo>> GetExecOrder();

        ResultInfo<List<OptionTradeCost>> GetOptionTradeCost(
            GetOptionTradeCostArg arg);

        ResultInfo SendForQuote(SymbolInfo symbol);

        ResultInfo<List<ForQuoteInfo>> GetForQuote();

        event Action<ExecOrderInfo> OnExecOrderChanged;

    }
}
