/*
 * Defines the call/put option side with display descriptions, and delegate signatures for code,
 * button, price and lot-limit changes.
 */
using System.ComponentModel;

namespace Flight.Sdk
{
    public enum OptionSide
    {
        [Description("看涨")]
        C,
        [Description("看跌")]
        P
    }

    public delegate void OnCodeChanged(MainCodeArgs mainCodeArgs);
    public delegate void BarButtonClick(object obj, BarButtonClickEventArgs e);
    public delegate void OperationPriceChanged(double price);
    public delegate void MaxOrderLotsChanged(int maxLots);
}
