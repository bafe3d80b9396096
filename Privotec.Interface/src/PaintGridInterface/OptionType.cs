/*
 * Classifies options by moneyness, with All as the zero value.
 */
namespace Privotec.Interface.PaintGridInterface;

public enum OptionType
{
    All,

    //实值
    InTheMoneyOption,

    //虚值
    OutOfTheMoneyOption,

    //平值
    FlatValeOption
}
