using System.ComponentModel;

namespace Flight.Product.CapturePackage;

/// <summary>
/// 包类型
/// </summary>
enum PackageType
{
    /// <summary>
    /// 交易请求
    /// </summary>
    [Description("交易请求")]
    TradeRequest = 0,

    /// <summary>
    /// 交易推送
    /// </summary>
    [Description("交易推送")]
    TradePush = 1,

    /// <summary>
    /// 条件单请求
    /// </summary>
    [Description("条件单请求")]
    CondiRequest = 2,

    /// <summary>
    /// 条件单推送
    /// </summary>
    [Description("条件单推送")]
    CondiPush = 3
}
