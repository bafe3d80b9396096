using Flight.Base;
using Privotec.Core;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// One token of a spread expression: a contract, an operator or bracket, or a numeric
    /// coefficient.
    /// </summary>
    public class ExpItemInfo
    {
        /// <summary>
        /// Only SecurityType items use Security; the ratio scan and the price text both depend on
        /// this type.
        /// </summary>
        public ExpItemType ItemType { get; set; }

        /// <summary>
        /// 如果为合约数据，这里会存储合约对应的 市场 与 合约代码
        /// 其他情况为 null
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// 如果为合约数据，其为 合约代码 , 如 IF1706
        /// 如果为符号类型，其为 运算符
        /// 如果为系数类型，其为系数的值
        /// 不会包含市场
        /// </summary>
        public string Content { get; set; }
    }
}
