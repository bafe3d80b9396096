/*
 * Describes one repositioning job as a protobuf contract with tags 1-33. It holds a job number and
 * broker account, and paired close and open legs (instrument, exchange, order command and hedge
 * flag) that share one order type and side. It also holds volume totals and limits, order-chasing
 * points, count and interval, start conditions, three timestamps, a status and the last order's
 * error message.
 */
using ProtoBuf;
using System;

namespace Flight.Base
{
    [ProtoContract]
    public class RepositionOrderInfo
    {
        #region [ProtoMember(1) - ProtoMember(12)]
        /// <summary>
        /// Tags 1-33 fix the wire layout; renumbering or reusing one stops data written with the
        /// old numbers from reading back correctly.
        /// </summary>
        [ProtoMember(1)]
        public string RepositionOrderNo { get; set; }

        [ProtoMember(2)]
        public BrokerAccount BrokerAccount { get; set; }

        [ProtoMember(3)]
        public RepositionType RepositionType { get; set; }

        [ProtoMember(4)]
        public double FixedPriceSpread { get; set; }

        [ProtoMember(5)]
        public int OrderInterval { get; set; }

        [ProtoMember(6)]
        public RepositionConditionType RepositionConditionType { get; set; }

        [ProtoMember(7)]
        public string Condition { get; set; }

        /// <summary>
        /// Start date and start time here are unparsed strings, separate from the DateTime
        /// StartTime field further down.
        /// </summary>
        [ProtoMember(8)]
        public string SpecifyStartDate { get; set; }

        [ProtoMember(9)]
        public string SpecifyStarttime { get; set; }

        /// <summary>
        /// Both instrument IDs start as empty strings rather than null.
        /// </summary>
        [ProtoMember(10)]
        public string InstrumentIdClose { get; set; } = string.Empty;

        [ProtoMember(11)]
        public string InstrumentIdOpen { get; set; } = string.Empty;

        [ProtoMember(12)]
        public ProductClass ProductClass { get; set; }
        #endregion


        #region  [ProtoMember(13) - ProtoMember(22)]
        /// <summary>
        /// Each Close/Open pair holds the same setting once for the closing leg and once for the
        /// opening leg; OrderType and OrderSide have no pair.
        /// </summary>
        [ProtoMember(13)]
        public Exchange_F ExchangeClose { get; set; }

        [ProtoMember(14)]

        public Exchange_F ExchangeOpen { get; set; }

        [ProtoMember(15)]

        public OrderType OrderType { get; set; }

        [ProtoMember(16)]

        public OrderSide OrderSide { get; set; }

        [ProtoMember(17)]

        public OrderCommand OrderCommandClose { get; set; }

        [ProtoMember(18)]

        public OrderCommand OrderCommandOpen { get; set; }

        [ProtoMember(19)]

        public HedgeFlag HedgeFlagClose { get; set; }

        [ProtoMember(20)]

        public HedgeFlag HedgeFlagOpen { get; set; }

        [ProtoMember(21)]

        public int VolumeTotalOriginal { get; set; }

        [ProtoMember(22)]

        public int VolumeLimit { get; set; }

        #endregion

        #region [ProtoMember(23) - ProtoMember(26)]
        [ProtoMember(23)]
        public int OrderChasePoints { get; set; }

        [ProtoMember(24)]
        public int OrderChaseCountLimit { get; set; }

        [ProtoMember(25)]
        public int VolumeExecuted { get; set; }

        [ProtoMember(26)]
        public int VolumeRepositionOpen { get; set; }
        #endregion


        #region [ProtoMember(27) - ProtoMember(30)]
        /// <summary>
        /// DateTime.MinValue is the starting value of all three timestamps, so MinValue here means
        /// the time was never assigned.
        /// </summary>
        [ProtoMember(27)]
        public DateTime InsertTime { get; set; } = DateTime.MinValue;

        [ProtoMember(28)]
        public DateTime StartTime { get; set; } = DateTime.MinValue;

     

        [ProtoMember(29)]
        public DateTime EndTime { get; set; } = DateTime.MinValue;

        [ProtoMember(30)]
        public RepositionStatus RepositionStatus { get; set; }
        #endregion

        #region [ProtoMember(31) - ProtoMember(33)]
        [ProtoMember(31)]
        public bool IsFirstDay { get; set; }


        [ProtoMember(32)]
        public int OrderChaseInterval { get; set; }

        /// <summary>
        /// 重发里最后一笔报单的错误信息
        /// </summary>
        [ProtoMember(33)]
        public string Message { get; set; }

        #endregion
    }
}
