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
        // No second names: a value's name (ToString) is its column in the backup database, and a
        // value with two names gives either.
    }
}
