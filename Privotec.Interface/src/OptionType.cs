/*
 * Filters options by moneyness, with All as the default value 0.
 */
namespace Privotec.Interface
{
    public enum OptionType
    {
        All,
        InTheMoneyOption,//实值期权
        OutOfTheMoneyOption,//虚值期权
        FlatValeOption,//平值期权
    }
}
