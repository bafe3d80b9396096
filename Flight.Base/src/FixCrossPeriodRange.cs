/*
 * Three integer codes, 0 to 2, for the cross-period range choice described on each constant.
 */
namespace Flight.Base
{
    public class FixCrossPeriodRange
    {
        //不靠边
        public const int AllPeriodVisible = 0;
        //切小周期
        public const int CrossToSmallPeriod = 1;
        //切大周期
        public const int CrossToBigPeriod = 2;
    }
}
