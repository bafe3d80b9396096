/*
 * Static lookups that turn zero-based indexes or Chinese price labels into order enums or indexes.
 * An out-of-range index or unknown label returns a default rather than throwing.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;

namespace Flight.Product;

public class SmartTradeControlHelper
{
    /// <summary>
    /// Indexes 0–4 map to LMT, LAST, MKT, CPT and OVER in that order; any other value, including a
    /// negative one, gives LMT.
    /// </summary>
    public static OrderType GetOrderType(int index)
    {
        return index switch
        {
            0 => OrderType.LMT,
            1 => OrderType.LAST,
            2 => OrderType.MKT,
            3 => OrderType.CPT,
            4 => OrderType.OVER,
            _ => OrderType.LMT,
        };
    }

    /// <summary>
    /// Values outside 0–2 default to Open.
    /// </summary>
    public static OrderCommand GetOrderCommand(int index)
    {
        return index switch
        {
            0 => OrderCommand.Open,
            1 => OrderCommand.Close,
            2 => OrderCommand.Auto,
            _ => OrderCommand.Open,
        };
    }
    /// <summary>
    /// Any value other than 1 gives Speculation.
    /// </summary>
    public static HedgeFlag GetHedgeFlag(int index)
    {
        return index switch
        {
            0 => HedgeFlag.Speculation,
            1 => HedgeFlag.Covered,
            _ => HedgeFlag.Speculation,
        };
    }

    /// <summary>
    /// Two labels share index 0. An unmatched label, including null, gives 1.
    /// </summary>
    public static int GetOrderType(string type)
    {
        return type switch
        {
            "排队价" => 2,
            "对手价" or "对价" => 0,
            "市价" => 3,
            "超价" => 4,
            "最新价" => 1,
            _ => 1,
        };
    }
}
