namespace Flight.FutureTrader;

/// <summary>
/// Holds the long and short margin rates as a value pair; copies are independent because this is a
/// struct.
/// </summary>
public struct MarginInfo
{
    /// <summary>
    /// 多头保证金率
    /// </summary>
    public double MarginLong { get; set; }

    /// <summary>
    /// 空头保证金率
    /// </summary>
    public double MarginShort { get; set; }
}

public class KeepFollowArg
{
    public string CancelOrderID { get; set; }

    /// <summary>
    /// 撤单的结果
    /// </summary>
    public Base.ResultInfo Result { get; set; }
}
