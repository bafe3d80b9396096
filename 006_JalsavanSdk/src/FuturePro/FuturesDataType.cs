using System.ComponentModel;

namespace Jalsavan.Sdk.FuturePro
{
    public enum FuturesDataType
    {
        /// <summary>
        /// Kinds of futures data; each Description holds the Chinese display name.
        /// </summary>
        [Description("全量期货公司柜台地址")]
        COMPANIESDETAIL,
        [Description("主力合约")]
        MAINCONTRACT,
        [Description("主力合约明细")]
        MAINCONTRACTDETAIL,
        [Description("SDK条件单")]
        CONDITION,
        [Description("期权")]
        OPTION,
        [Description("期商版本号")]
        COMPANYVERSION,
        [Description("标准套利行情代码字典")]
        ARBITRAGEQUOTECODEDIC,
        [Description("行业分类")]
        INDUSTRY,
        [Description("所有品种信息")]
        AllVarietyInfo,
        [Description("SDK条件单")] other = CONDITION, // 019's condition-support list
        [Description("SDK条件单")] GetCondiSearchData = CONDITION, // 015's condition address window
        [Description("SDK条件单")] CondiAddress = CONDITION, // 017's condition address window
    }
}
