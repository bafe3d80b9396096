/*
 * Kinds of title message: name, period, latest price, average price or other.
 */
namespace Privotec.Interface.CustomizedArgs
{
    public enum TitleMsgType
    {
        Name, Period, LastestPrice, AvgPrice, Other
    }
}
