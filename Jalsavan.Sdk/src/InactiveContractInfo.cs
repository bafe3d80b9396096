/*
 * Response model for inactive contracts: InactiveContractInfoRsp wraps a list of entries with code
 * and msg, and each entry links a variety and contract code to an ifind code and market id, all as
 * strings.
 */
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    public class InactiveContractInfoRsp
    {
        public List<InactiveContractInfo> data { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
    }

    public class InactiveContractInfo
    {
        /// <summary>
        /// 品种
        /// </summary>
        public string variety { get; set; }
        /// <summary>
        /// 标的代码
        /// </summary>
        public string contract_code { get; set; }
        /// <summary>
        /// ifind代码
        /// </summary>
        public string ifind_code { get; set; }
        /// <summary>
        /// 市场id
        /// </summary>
        public string market_id { get; set; }
    }
}
