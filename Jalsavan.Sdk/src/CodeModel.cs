/*
 * Holds the descriptive fields of one tradable code as a plain data record, with every string
 * initialised to empty so none start as null, plus option-only fields whose side comes from
 * OptionSide.
 */
using Flight.Base;

namespace Jalsavan.Sdk;

public class CodeModel {
    public string Code { get; set; } = string.Empty;   // 完整代码
    public string Name { get; set; } = string.Empty;   // 中文名称

    public string Pinyin { get; set; } = string.Empty;   // 首拼
    public string MarketNumber { get; set; } = string.Empty;
    public string MarketCode { get; set; } = string.Empty;
    public string DisplayCode { get; set; } = string.Empty;
    public ProductClass ProductClass { get; set; }
    /// <summary>
    /// Stored as text; nothing here parses or checks its format.
    /// </summary>
    public string ExpiryDate { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string Limits { get; set; } = string.Empty;
    public string TradeCode { get; set; } = string.Empty;
    public string VarietyCode { get; set; } = string.Empty;
    public string AllPinyin { get; set; } = string.Empty;

    /* -------- 期权专属 -------- */
    public OptionSide OptionSide { get; set; }                 // C / P
    /// <summary>
    /// Option-only value, left at 0 for codes that never set it.
    /// </summary>
    public double ExecutePrice { get; set; }
    public double TradeAmount { get; set; }                 // 最小交易单位
}

/// <summary>
/// C is the default value, so a non-option CodeModel reports C unless OptionSide is set.
/// </summary>
public enum OptionSide {
    [System.ComponentModel.Description("看涨")]
    C,

    [System.ComponentModel.Description("看跌")]
    P
}
