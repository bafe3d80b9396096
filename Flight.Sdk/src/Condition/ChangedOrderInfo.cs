/*
 * Carries the details of a condition order whose state has changed, as the payload of the
 * ConditionChanged event; it has the same fields as TriggerOrderInfo plus Source.
 */
using Flight.Base;

namespace Flight.Sdk.Condition
{
    //条件单状态变化信息
    public class ChangedOrderInfo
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

        /// <summary>
        /// Kept as a plain int rather than an enum, so its values are not checked here.
        /// </summary>
        public int ConditionType { get; set; }//条件类型

        public ConditionStatus Status { get; set; }//条件单状态

        public int OrderNo { get; set; }

        public string OrderMsg { get; set; }//条件单日志信息

        public SourceType Source { get; set; }//条件单来源
    }
}
