namespace Flight.Base
{
    using System;

    /// <summary>
    /// 委托信息
    /// </summary>
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class OrderInfo
    {
        public string ConfirmID { get; set; }

        public DateTime OrderTime { get; set; }

        public string OrderID { get; set; }

        public string ParentOrderID { get; set; }

        public string Symbol { get; set; }

        public Exchange_F Exchange { get; set; }

        public double Price { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// 已成交数量
        /// </summary>
        public int Filled { get; set; }

        public Offset Offset { get; set; }

        public OrderSide OrderSide { get; set; }

        public OrderType OrderType { get; set; }

        public OrderCommand Command { get; set; }

        public OrderStatus Status { get; set; }

        public HedgeFlag HedgeFlag { get; set; }

        public OrderSource OrderSource { get; set; }

        public ProductClass ProductClass { get; set; }

        /// <summary>
        /// 状态信息
        /// </summary>
        public string Note { get; set; }

        public string ReportID { get; set; }

        public int FrontID { get; set; }

        public string SessionID { get; set; }

        public string OrderRef { get; set; }

        public DateTime TradingDay { get; set; }

        public BrokerAccount BrokerAccount { get; set; }

        /// <summary>
        /// True while the order still works: created or sent, queued, part filled, or being
        /// cancelled.
        /// </summary>
        public bool IsOpen()
        {
            return Status == OrderStatus.Inserted || Status == OrderStatus.PartialDealed || Status == OrderStatus.New
                || Status == OrderStatus.PendingCancel || Status == OrderStatus.Submit || Status == OrderStatus.Wait;
        }

        /// <summary>
        /// Every field is a value or a string; BrokerAccount is shared with the source.
        /// </summary>
        public OrderInfo DeepCopy()
        {
            return (OrderInfo)MemberwiseClone();
        }
    }
}
