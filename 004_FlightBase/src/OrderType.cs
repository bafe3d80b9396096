using System.ComponentModel;

namespace Flight.Base
{
    /// <summary>
    /// 委托价格类型. The descriptions are the texts CondiOrderData shows for each type.
    /// </summary>
    public enum OrderType
    {
        [Description("指定价")] LMT,
        [Description("对手价")] CPT,
        [Description("最新价")] LAST,
        [Description("排队价")] LINE,
        [Description("市价")] MKT,
        [Description("超价")] OVER,
        // names the adapters spell differently
        [Description("指定价")] Limit = LMT, [Description("市价")] Market = MKT,
        [Description("对手价")] AGGRESSIVE = CPT, [Description("排队价")] PARTICIPATE_IN_THE_QUEUE = LINE, [Description("排队价+")] PARTICIPATE_IN_THE_QUEUE_PLUS = OVER + 1,
    }
}
