/*
 * Plain data holders for a stop-profit/stop-loss condition order and for account credentials, with
 * no behaviour beyond property defaults; StopOrderOp fills StopOrderInfo from server replies and
 * reads it back to build create and modify requests.
 */
using Flight.Base;
using Flight.Sdk;
using Privotec.Util;
using System;
using System.Text.Json.Serialization;


namespace Flight.Sdk.Condition
{
    public class AccountInfo
    {
        public CounterType CounterType { get; set; }

        public string BrokerAccount { get; set; }
        public string TradePassword { get; set; }
        public string SystemInfo { get; set; }
        public string SysInfoIntegrity { get; set; }
        public int SysInfoResult { get; set; }
        public string OutCompanyID { get; set; }
        public string OutCounterID { get; set; }
    }


    public class StopOrderInfo
    {
        public string StopID { get; set; }
        public BrokerAccount BrokerAccount { get; set; }

        public string Symbol { get; set; }
        public Exchange_F Exchange { get; set; }

        public double TriggerPx { get; set; }
        public OrderType OrderType { get; set; }
        public double OrderPrice { get; set; }
        public int Volume { get; set; }
        public OrderSide OrderSide { set; get; }

        public Offset Offset { get; set; }
        public StopType StopType { get; set; }
        /// <summary>
        /// Only Valid and Paused keep an order in StopOrderOp's per-account cache; any other status
        /// removes it on the next push.
        /// </summary>
        public ConditionStatus StopOrderStatus { get; set; }
        public string TriggerTime { get; set; }
        /// <summary>
        /// Set to -1 when the server status is 6 and to 0 otherwise; a non-zero value makes the
        /// trigger log line append ErrorMsg.
        /// </summary>
        public int OrderNo { get; set; }
        public string ErrorMsg { get; set; }

        public string OrderID { get; set; }
        public int ValidDays { get; set; }
        public string ExpireDate { get; set; }

        /// <summary>
        /// Non-zero turns a stop loss into a trailing f1241 condition and enables the f1242
        /// break-even formula.
        /// </summary>
        public double DynamicTrackUnit { get; set; }

        #region 止损/止损限价 条件单共用参数

        /// <summary>
        /// 止损的时候，止损触发价类型，2，动态追踪止损，其他：同之前逻辑
        /// </summary>
        public TriggerPriceType StopTriggerPriceType { get; set; }

        /// <summary>
        /// 止损限价的时候，基于价格，0，最新价，1，买一价，2，卖一价
        /// </summary>
        public LimitStopBasePrice StopBasePrice { get; set; }
        /// <summary>
        /// 止损限价的时候，价差，默认0
        /// </summary>
        public double PriceDifference { get; set; }

        #endregion

        public string ParentOrderID { get; set; } = string.Empty;

        /// <summary>
        /// INVALID means no slide pricing; any other value forces OrderType to MKT when parsed from
        /// the server.
        /// </summary>
        public SlidePriceType SlidePriceType { get; set; } = SlidePriceType.INVALID;

        public double SlideValue { get; set; }

        /// <summary>
        /// MinValue marks a time the server text did not parse.
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.MinValue;

        public DateTime ModifyTime { get; set; } = DateTime.MinValue;

        public ProductClass ProductClass { get; set; }
    }
}
