/*
 * Response model for condition-order support: FuturesCondition carries ConditionItem entries plus
 * success message and code, and each item ties company_id, qs_id and wt_id to stop and
 * condition-order flags and a gateway address.
 */
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    public class FuturesCondition
    {
        /// <summary>
        /// 条件单，止盈止损播单列表
        /// </summary>
        public List<ConditionItem> listitem { get; set; }
        public string successmsg { get; set; }
        public string successcode { get; set; }
    }

    public class ConditionItem
    {
        public string company_id { get; set; }
        public string qs_id { get; set; }
        public string wt_id { get; set; }
        /// <summary>
        /// 是否支持止盈止损功能，1：是 0：否
        /// </summary>
        public int can_stop { get; set; }
        /// <summary>
        /// 是否支持条件单功能，1：是 0：否
        /// </summary>
        public int can_condition { get; set; }
        /// <summary>
        /// 0 是主股，1主股备股
        /// </summary>
        public string condition_type { get; set; }
        /// <summary>
        /// 交易网关IP地址
        /// </summary>
        public string gateway_address { get; set; }
    }
}
