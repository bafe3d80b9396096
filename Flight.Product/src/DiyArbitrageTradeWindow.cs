using Privotec.CompositeControl;

namespace Flight.Product
{
    /// <summary>
    /// DIY套利交易窗口: the DIY arbitrage trade control in a trade window of its own.
    /// </summary>
    public class DiyArbitrageTradeWindow : TradeWindow
    {
        readonly DiyArbitrageTradeControl _control = new DiyArbitrageTradeControl();

        public DiyArbitrageTradeWindow() : base(isMain: false)
        {
            Title = "DIY套利交易";
            Content = _control;
            Closed += (s, e) => _control.Dispose();
        }
    }
}
