/*
 * Holds one lock record for an account and symbol: its identifier, exchange, type, status, volume
 * and status text, plus separate insert date, insert time and cancel time values. It has no
 * serializer attributes and no logic, so callers set and read every field directly.
 */
using System;
namespace Flight.Base
{
    public class CoverLockInfo
    {
        public BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// 品种代码
        /// </summary>
        public string Symbol { get; set; }

        public string LockSysID { get; set; }

        public Exchange_F Exchange { get; set; }

        /// <summary>
        /// 委托日期
        /// </summary>
        public DateTime InsertDate { get; set; }
        /// <summary>
        /// 委托时间
        /// </summary>
        public DateTime InsertTime { get; set; }
        /// <summary>
        /// 撤销时间
        /// </summary>
        public DateTime CancelTime { get; set; }

        public LockType LockType { get; set; }

        public LockStatus LockStatus { get; set; }

        public int Volumn { get; set; }

        /// <summary>
        /// 状态信息
        /// </summary>
        public string StatusMessage { get; set; }
    }
}
