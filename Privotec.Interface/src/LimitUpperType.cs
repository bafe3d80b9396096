/*
 * Three limit-up categories with implicit values 0 to 2.
 */
namespace Privotec.Interface
{
    public enum LimitUpperType
    {
        YestodayLimitUpper,                  //昨日涨停
        TodayLimitUpper,                    //今日涨停
        ContinueTowDayLimitUpper            //连续两日涨停
    }
}
