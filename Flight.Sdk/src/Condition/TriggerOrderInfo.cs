/*
 * Carries the details of a condition order when it is triggered, as the payload of the
 * ConditionTriggered event; it has the same fields as ChangedOrderInfo except Source.
 */
using Flight.Base;

namespace Flight.Sdk.Condition
{
    //条件单触发信息
    public class TriggerOrderInfo
    {
        public string OrderID { get; set; }//条件单ID

        public string BrokerAccount { get; set; }

        public string Symbol { get; set; }

        public Exchange_F Exchange { get; set; }

        /// <summary>
        /// 下单价格类型
        /// </summary>
        public OrderType OrderType { get; set; } //下单价格类型  市价和限价

        public int Volume { get; set; }

        public OrderSide OrderSide { get; set; }    //买入卖出type

        public Offset Offset { get; set; }

        public int ConditionType { get; set; }//条件类型

        /// <summary>
        /// Status uses the ConditionStatus enum while ConditionType stays a plain int.
        /// </summary>
        public ConditionStatus Status { get; set; }//条件单状态

        public int OrderNo { get; set; }

        public string OrderMsg { get; set; }//条件单日志信息
    }
}
