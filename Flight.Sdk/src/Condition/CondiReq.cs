/*
 * Request and response shapes for reposition orders, each pairing a close leg and an open leg:
 * create, cancel, query, and the per-order record a query returns. Create, cancel and query
 * requests all identify the investor by investor_key. Creation returns only the new
 * reposition_order_no, which cancel and query then use. Enum-like fields are plain integer or
 * string codes, matching what CondiConvert.GetRepositionType, GetRepositionConditionType and
 * GetRepositionStatus decode.
 */
using System.Text.Json.Serialization;

namespace Flight.Sdk.Condition
{
    /// <summary>
    /// The close and open legs are described by parallel _close and _open fields. instrument_type
    /// is an int here but a uint in RepositionRspInfo, so copying between the two needs a cast.
    /// </summary>
    public class RepositionOrderCreateReq
    {
        public ulong investor_key { get; set; }
        public string investor_id { get; set; }
        /// <summary>
        /// Per GetRepositionType, 0 is time-interval and any other value is fixed-spread.
        /// </summary>
        public int reposition_type { get; set; }
        public double fixed_price_spread { get; set; }
        public int order_interval { get; set; }
        /// <summary>
        /// Per GetRepositionConditionType, 0, 1 and 2 are specific types and anything else is fixed
        /// price spread.
        /// </summary>
        public int condition_type { get; set; }
        public string condition { get; set; }
        public string specify_start_date { get; set; }
        public string specify_start_time { get; set; }
        public string instrument_id_close { get; set; }
        public string instrument_id_open { get; set; }
        public int instrument_type { get; set; }
        public string exchange_id_close { get; set; }
        public string exchange_id_open { get; set; }
        public int order_price_type { get; set; }
        public int direction { get; set; }
        public int time_volume_condition_close { get; set; }
        public int time_volume_condition_open { get; set; }
        public string comb_hedge_flag_close { get; set; }
        public string comb_hedge_flag_open { get; set; }
        public int volume_total_original { get; set; }
        public int volume_limit { get; set; }
        public int order_chase_points { get; set; }
        public int order_chase_count_limit { get; set; }
        public int offset_flag_close { get; set; }
        public int order_chase_interval { get; set; }
        public string trade_token { get; set; }
    }
    /// <summary>
    /// Only the number of the created order comes back; cancel and query requests use it.
    /// </summary>
    public class RepositionOrderCreateRsp
    {
        public ulong investor_key { get; set; }
        public string reposition_order_no { get; set; }

    }

    public class CancelRepositionOrderReq
    {
        public ulong investor_key { get; set; }
        public string reposition_order_no { get; set; }
    }

    public class CancelRepositionOrderRsp
    {
        public ulong investor_key { get; set; }
        public string reposition_order_no { get; set; }
    }

    /// <summary>
    /// status is an integer code, and the time range is passed as strings.
    /// </summary>
    public class QueryRepositionOrderReq
    {
        public ulong investor_key { get; set; }
        public string reposition_order_no { get; set; }
        public string start_time { get; set; }
        public string end_time { get; set; }
        public int status { get; set; }
    }

    /// <summary>
    /// Adds execution progress (volume_executed, volume_reposition_open), timestamps and
    /// reposition_status to the create fields. The status decodes through GetRepositionStatus,
    /// where unknown codes read as Init.
    /// </summary>
    public class RepositionRspInfo
    {
        public string reposition_order_no { get; set; }
        public ulong investor_key { get; set; }
        public string investor_id { get; set; }
        public int reposition_type { get; set; }
        public double fixed_price_spread { get; set; }
        public int order_interval { get; set; }
        public int condition_type { get; set; }
        public string condition { get; set; }
        public string specify_start_date { get; set; }
        public string specify_start_time { get; set; }
        public string instrument_id_close { get; set; }
        public string instrument_id_open { get; set; }
        public uint instrument_type { get; set; }
        public string exchange_id_close { get; set; }
        public string exchange_id_open { get; set; }
        public int order_price_type { get; set; }
        public int direction { get; set; }
        public int time_volume_condition_close { get; set; }
        public int time_volume_condition_open { get; set; }
        public string comb_hedge_flag_close { get; set; }
        public string comb_hedge_flag_open { get; set; }
        public int volume_total_original { get; set; }
        public int volume_limit { get; set; }
        public int order_chase_points { get; set; }
        public int order_chase_count_limit { get; set; }
        public string trade_token { get; set; }
        public int volume_executed { get; set; }
        public int volume_reposition_open { get; set; }
        public string insert_time { get; set; }
        public string start_time { get; set; }
        public string end_time { get; set; }
        public int reposition_status { get; set; }
        public string message { get; set; }

    }
}
