/*
 * Argument holders for exercise-order requests: sending one for a symbol and position, cancelling
 * one, and querying option trade cost.
 */
using Flight.Base;

namespace Flight.TradeCore
{
    public class SendExecOrderArg
    {
        public SymbolInfo Symbol { get; set; }

        public PositionInfo Position{get;set;}
    }

    public class GetOptionTradeCostArg
    {
        public SymbolInfo Symbol { get; set; }
    }

    public class CancelExecOrderArg
    {
        public ExecOrderInfo ExecOrder { get; set; }
    }
}
