/*
 * Lists currencies by value; names sharing a value, such as RMB, CNY and 人民币, compare equal.
 */
using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// 币种
    /// </summary>
    public enum Currency
    {
        [Description("人民币")] RMB = 0, [Description("人民币")] CNY = 0, [Description("人民币")] 人民币 = 0,
        [Description("港币")] HKD = 1, [Description("港币")] HK = 1,
        [Description("美元")] USD = 2,
    }
}
