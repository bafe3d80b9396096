using System.ComponentModel;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 安全操作枚举
    /// </summary>
    public enum SecurityCheckAccessEnum
    {
        //云端类型

        /// <summary>
        /// 自选板块名称修改
        /// </summary>
        [Description("自选板块名称")]
        OptionalPlateNameEditing = 349,

        /// <summary>
        /// 指标代码修改
        /// </summary>
        [Description("指标代码")]
        PointerCodeEditing,

        /// <summary>
        /// 指标名称修改
        /// </summary>
        [Description("指标名称")]
        PointerNameEditing,

        /// <summary>
        /// 分时便签修改
        /// </summary>
        [Description("分时便签")]
        TrendNoteEditing,

        /// <summary>
        /// 自定义模板修改
        /// </summary>
        [Description("自定义模板")]
        DiyTemplateEditing,

        /// <summary>
        /// 多账户备注
        /// </summary>
        [Description("多账户备注")]
        MulitAccountMark,

        /// <summary>
        /// 多账户分组
        /// </summary>
        [Description("多账户分组")]
        MulitAccountGroup,

        /// <summary>
        /// 指标分组修改
        /// </summary>
        [Description("指标分组")]
        PointerGroupEditing,

        /// <summary>
        /// 画线标注修改
        /// </summary>
        [Description("画线标注")]
        DrawLineText = 508,

        /// <summary>
        /// 指标参数名称修改
        /// </summary>
        [Description("指标参数")]
        PointerParamNameEditing = 549,

        /// <summary>
        /// 指标描述修改
        /// </summary>
        [Description("指标说明")]
        PointerDescriptionEditing = 548,

        /// <summary>
        /// 指标汇总
        /// </summary>
        [Description("指标汇总")]
        PointerAggregation = 550,

        // named by Product.Base's FuturesTemplateCtrl; no known value for it (value chosen here)
        UI_FORECAST_PRICE_INPUT = 551,

        // named by Flight.Product's MultGirdUserNameEditText (an account's remark); no known value for it (value chosen here)
        用户备注 = 552,

        // named by Flight.Product's CreateTradeGroupWindow (a trade group's name); no known value for it (value chosen here)
        TRADE_HOLDINGSINTERCEPT_SETTING = 553

    }
}
