/*
 * Says an error can be skipped when its decimal text ends in 5102, so 5102, 15102 and -5102 all
 * return true while 5103 returns false.
 */
using System;

namespace Flight.Sdk
{
    public class ConditionHelper
    {
        /// <summary>
        /// 条件单风控报价未通过金交所报价服务规定，报价抛错，需要拦截5102,且5102之外的均不干预
        /// </summary>
        /// <param name="errorNo"></param>
        /// <returns></returns>
        public static bool CanSkipError(int errorNo)
        {
            if (errorNo.ToString().EndsWith("5102"))
            {
                return true;
            }
            return false;
        }
    }
}
