/*
 * Defines the data carriers for conditional-order and reposition-order traffic: query results,
 * modify, insert and cancel requests, and the order records returned for them. Classes marked
 * ProtoContract are serialized by protobuf-net. protobuf-net identifies each property by its
 * ProtoMember number rather than its name, so those numbers, not property order, define the wire
 * layout. The remaining classes carry no serializer attributes. CondiRespOrder is the shared order
 * record: query results hold lists of it, and it nests lists of itself. Every class has only a
 * parameterless constructor and settable properties, so callers fill fields after construction and
 * nothing is validated here.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    /// <summary>
    /// Wraps a list of CondiRespOrder and has no protobuf attributes; orders has no initializer, so
    /// it is null until a caller assigns it.
    /// </summary>
    public class CondiQryResult
    {
        public List<CondiRespOrder> orders { get; set; }

        public CondiQryResult()
        {
        }
    }

    /// <summary>
    /// protobuf-net writes each property below under its ProtoMember number. Tags run from 1 to 34
    /// without gaps. Renumbering or reusing a tag makes data written with the old numbers decode
    /// into the wrong property.
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public class CondiRespOrder
    {
        [ProtoBuf.ProtoMember(1)]
        public string order_no { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public string investor_id { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public string instrument_id { get; set; }

        [ProtoBuf.ProtoMember(4)]
        public string exchange_id { get; set; }

        [ProtoBuf.ProtoMember(5)]
        public double limit_price { get; set; }

        [ProtoBuf.ProtoMember(6)]
        public int order_price_type { get; set; }

        [ProtoBuf.ProtoMember(7)]
        public int volume_total_original { get; set; }

        [ProtoBuf.ProtoMember(8)]
        public int direction { get; set; }

        [ProtoBuf.ProtoMember(9)]
        public string comb_offset_flag { get; set; }

        [ProtoBuf.ProtoMember(10)]
        public int business_type { get; set; }

        [ProtoBuf.ProtoMember(11)]
        public int condition_type { get; set; }

        [ProtoBuf.ProtoMember(12)]
        public string condition { get; set; }

        /// <summary>
        /// expire_date is an int, while insert_time, modify_time, trigger_time and end_time are
        /// strings; this class converts none of them.
        /// </summary>
        [ProtoBuf.ProtoMember(13)]
        public int expire_date { get; set; }

        [ProtoBuf.ProtoMember(14)]
        public int valid_period_count { get; set; }

        [ProtoBuf.ProtoMember(15)]
        public int condition_status { get; set; }

        [ProtoBuf.ProtoMember(16)]
        public string login_data { get; set; }

        [ProtoBuf.ProtoMember(17)]
        public string insert_time { get; set; }

        [ProtoBuf.ProtoMember(18)]
        public string modify_time { get; set; }

        [ProtoBuf.ProtoMember(19)]
        public string trigger_time { get; set; }

        [ProtoBuf.ProtoMember(20)]
        public string trigger_tips { get; set; }

        [ProtoBuf.ProtoMember(21)]
        public string relation_no { get; set; }

        [ProtoBuf.ProtoMember(22)]
        public string end_time { get; set; }

        [ProtoBuf.ProtoMember(23)]
        public string message { get; set; }

        [ProtoBuf.ProtoMember(24)]
        public string source { get; set; }

        [ProtoBuf.ProtoMember(25)]
        public string pre_order_no { get; set; }

        /// <summary>
        /// Holds child records of this same type, so one record can carry a tree of orders. With no
        /// initializer, the list stays null when no child is present on the wire, not an empty
        /// list.
        /// </summary>
        [ProtoBuf.ProtoMember(26)]
        public List<CondiRespOrder> NestConditionInfos { get; set; }

        [ProtoBuf.ProtoMember(27)]
        public double trigger_price { get; set; }

        [ProtoBuf.ProtoMember(28)]
        public string ParentOrderID { get; set; }

        [ProtoBuf.ProtoMember(29)]
        public int stop_loss_type { get; set; }

        [ProtoBuf.ProtoMember(30)]
        public int base_price_type { get; set; }

        [ProtoBuf.ProtoMember(31)]
        public double price_difference { get; set; }

        [ProtoBuf.ProtoMember(32)]
        public int slideprice_type { get; set; }

        [ProtoBuf.ProtoMember(33)]
        public double slide_value { get; set; }
        /// <summary>
        /// The only unsigned field in this record, so it cannot hold a negative value, unlike the
        /// int fields above.
        /// </summary>
        [ProtoBuf.ProtoMember(34)]
        public uint instrument_type { get; set; }
	}

    /// <summary>
    /// Adds instrument and exchange identifiers to the fields inherited from the modify request; it
    /// carries no protobuf attributes of its own.
    /// </summary>
    public class CondiNestModifyReq : CondiModifyReq
    {
        public string instrument_id { get; set; }

        public string exchange_id { get; set; }

        public CondiNestModifyReq()
        {
        }
    }

    /// <summary>
    /// Sixteen tagged fields. Besides the identifiers of the target order, it carries
    /// is_change_order, change_order_type, and volume, price and tick fields in the same message.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class OrderCancelReq
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public ulong investor_key { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public string cancel_order_no { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public string order_no { get; set; }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public string exchange_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public string order_sys_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(6)]
        public string instrument_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(7)]
        public string investor_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(8)]
        public string client_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(9)]
        public int order_price_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(10)]
        public bool is_change_order { get; set; }

        [ProtoBuf.ProtoMemberAttribute(11)]
        public int volume_total_original { get; set; }

        [ProtoBuf.ProtoMemberAttribute(12)]
        public double limit_price { get; set; }

        [ProtoBuf.ProtoMemberAttribute(13)]
        public int price_tick_num { get; set; }

        [ProtoBuf.ProtoMemberAttribute(14)]
        public int volume_total_original_yd { get; set; }

        [ProtoBuf.ProtoMemberAttribute(15)]
        public int volume_traded { get; set; }

        [ProtoBuf.ProtoMemberAttribute(16)]
        public int change_order_type { get; set; }

        public OrderCancelReq()
        {
        }
    }

    /// <summary>
    /// Batch insert request: a single envelope of investor_key, investor_id, broker_id and
    /// nest_type sits around the whole condition_items list. There are no protobuf attributes, and
    /// condition_items stays null until assigned.
    /// </summary>
    public class MultipleInsertReq
    {
        public ulong investor_key { get; set; }

        public string investor_id { get; set; }

        public string broker_id { get; set; }

        public List<CondiCreateReq> condition_items { get; set; }


        public string nest_type { get; set; }

        public MultipleInsertReq()
        {
        }
    }

    /// <summary>
    /// Same shape as MultipleInsertReq plus two order-number fields, order_no and
    /// condition_order_no.
    /// </summary>
    public class MultipleModifyReq
    {
        public string order_no { get; set; }

        public string condition_order_no { get; set; }

        public ulong investor_key { get; set; }

        public string investor_id { get; set; }

        public string broker_id { get; set; }

        public List<CondiCreateReq> condition_items { get; set; }

        public string nest_type { get; set; }

        public MultipleModifyReq()
        {
        }
    }

    /// <summary>
    /// Query fields under one investor_key; order_sys_id here has the same name and type as the
    /// first tagged field of CondiQryNestOrdersResult.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class CondiNestOrdersQueryReq
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public ulong investor_key { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public string order_sys_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public string exchange_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public string trading_day { get; set; }

        public CondiNestOrdersQueryReq()
        {
        }
    }

    /// <summary>
    /// Groups CondiRespOrder records under order_sys_id and pre_order_no. After protobuf-net
    /// decodes a message with no order in it, orders is left null rather than empty, so readers
    /// must allow for null.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class CondiQryNestOrdersResult
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public string order_sys_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public string pre_order_no { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public List<CondiRespOrder> orders { get; set; }

        public CondiQryNestOrdersResult()
        {
        }
    }

    /// <summary>
    /// Tags here do not line up with RepositionRspInfo, which puts reposition_order_no at tag 1 and
    /// shifts the shared fields up by one. For example, investor_id is tag 2 here and tag 3 there,
    /// so decoding one type as the other misplaces fields.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class RepositionOrderCreateReq
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public ulong investor_key { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public string investor_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public int reposition_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public double fixed_price_spread { get; set; }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public int order_interval { get; set; }

        [ProtoBuf.ProtoMemberAttribute(6)]
        public int condition_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(7)]
        public string condition { get; set; }

        [ProtoBuf.ProtoMemberAttribute(8)]
        public string specify_start_date { get; set; }

        [ProtoBuf.ProtoMemberAttribute(9)]
        public string specify_start_time { get; set; }

        /// <summary>
        /// Fields ending in _close and _open come in pairs, one for the close side and one for the
        /// open side. exchange_id, time_volume_condition and comb_hedge_flag follow the same
        /// pattern below.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(10)]
        public string instrument_id_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(11)]
        public string instrument_id_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(12)]
        public int instrument_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(13)]
        public string exchange_id_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(14)]
        public string exchange_id_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(15)]
        public int order_price_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(16)]
        public int direction { get; set; }

        [ProtoBuf.ProtoMemberAttribute(17)]
        public int time_volume_condition_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(18)]
        public int time_volume_condition_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(19)]
        public string comb_hedge_flag_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(20)]
        public string comb_hedge_flag_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(21)]
        public int volume_total_original { get; set; }

        [ProtoBuf.ProtoMemberAttribute(22)]
        public int volume_limit { get; set; }

        [ProtoBuf.ProtoMemberAttribute(23)]
        public int order_chase_points { get; set; }

        [ProtoBuf.ProtoMemberAttribute(24)]
        public int order_chase_count_limit { get; set; }

        [ProtoBuf.ProtoMemberAttribute(25)]
        public int offset_flag_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(26)]
        public int order_chase_interval { get; set; }

        [ProtoBuf.ProtoMemberAttribute(27)]
        public string trade_token { get; set; }

        public RepositionOrderCreateReq()
        {
        }
    }

    /// <summary>
    /// Untagged reply holding investor_key and reposition_order_no, the same field name that
    /// CancelRepositionOrderReq and QueryRepositionOrderReq carry.
    /// </summary>
    public class RepositionOrderCreateRsp
    {
        public ulong investor_key { get; set; }

        public string reposition_order_no { get; set; }

        public RepositionOrderCreateRsp()
        {
        }
    }

    /// <summary>
    /// Only BrokerAccount and reposition_order_no are tagged. Unlike the other reposition requests,
    /// it names the investor through a BrokerAccount object instead of investor_key. The read-only
    /// account alias below has no tag, so it is not written and holds no state of its own.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class CancelRepositionOrderReq
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public BrokerAccount BrokerAccount { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public string reposition_order_no { get; set; }

        /// <summary>
        /// BrokerAccount under the name Product.Data's condition service reads it by.
        /// </summary>
        public BrokerAccount account => BrokerAccount;

        public CancelRepositionOrderReq()
        {
        }
    }

    /// <summary>
    /// Mirrors RepositionOrderCreateRsp field for field, with no protobuf attributes.
    /// </summary>
    public class CancelRepositionOrderRsp
    {
        public ulong investor_key { get; set; }

        public string reposition_order_no { get; set; }

        public CancelRepositionOrderRsp()
        {
        }
    }

    [ProtoBuf.ProtoContractAttribute()]
    public class QueryRepositionOrderReq
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public ulong investor_key { get; set; }

        /// <summary>
        /// reposition_order_no, the two time bounds and status are all filter values. start_time
        /// and end_time are plain strings and are not parsed here.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2)]
        public string reposition_order_no { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public string start_time { get; set; }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public string end_time { get; set; }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public int status { get; set; }

        public QueryRepositionOrderReq()
        {
        }
    }

    /// <summary>
    /// Reply record that repeats the create-request settings and adds progress fields. It omits
    /// offset_flag_close and order_chase_interval, which the create request has. It types
    /// instrument_type as uint, where the request uses int.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    public class RepositionRspInfo
    {
        [ProtoBuf.ProtoMemberAttribute(1)]
        public string reposition_order_no { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public ulong investor_key { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public string investor_id { get; set; }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public int reposition_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public double fixed_price_spread { get; set; }

        [ProtoBuf.ProtoMemberAttribute(6)]
        public int order_interval { get; set; }

        [ProtoBuf.ProtoMemberAttribute(7)]
        public int condition_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(8)]
        public string condition { get; set; }

        [ProtoBuf.ProtoMemberAttribute(9)]
        public string specify_start_date { get; set; }

        [ProtoBuf.ProtoMemberAttribute(10)]
        public string specify_start_time { get; set; }

        [ProtoBuf.ProtoMemberAttribute(11)]
        public string instrument_id_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(12)]
        public string instrument_id_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(13)]
        public uint instrument_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(14)]
        public string exchange_id_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(15)]
        public string exchange_id_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(16)]
        public int order_price_type { get; set; }

        [ProtoBuf.ProtoMemberAttribute(17)]
        public int direction { get; set; }

        [ProtoBuf.ProtoMemberAttribute(18)]
        public int time_volume_condition_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(19)]
        public int time_volume_condition_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(20)]
        public string comb_hedge_flag_close { get; set; }

        [ProtoBuf.ProtoMemberAttribute(21)]
        public string comb_hedge_flag_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(22)]
        public int volume_total_original { get; set; }

        [ProtoBuf.ProtoMemberAttribute(23)]
        public int volume_limit { get; set; }

        [ProtoBuf.ProtoMemberAttribute(24)]
        public int order_chase_points { get; set; }

        [ProtoBuf.ProtoMemberAttribute(25)]
        public int order_chase_count_limit { get; set; }

        [ProtoBuf.ProtoMemberAttribute(26)]
        public string trade_token { get; set; }

        /// <summary>
        /// From here on, the fields exist only in the reply: executed and opened volumes, insert,
        /// start and end times, reposition_status and message.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(27)]
        public int volume_executed { get; set; }

        [ProtoBuf.ProtoMemberAttribute(28)]
        public int volume_reposition_open { get; set; }

        [ProtoBuf.ProtoMemberAttribute(29)]
        public string insert_time { get; set; }

        [ProtoBuf.ProtoMemberAttribute(30)]
        public string start_time { get; set; }

        [ProtoBuf.ProtoMemberAttribute(31)]
        public string end_time { get; set; }

        [ProtoBuf.ProtoMemberAttribute(32)]
        public int reposition_status { get; set; }

        [ProtoBuf.ProtoMemberAttribute(33)]
        public string message { get; set; }

        public RepositionRspInfo()
        {
        }
    }
}
