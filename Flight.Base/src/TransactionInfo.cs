/*
 * Carries one execution: its account, order and parent order, symbol and venue, side, offset,
 * price, volume, time, fee, profit, source and hedge flag. These are plain auto-properties set up
 * for protobuf serialization. DeepCopy gives an independent copy of the values.
 */
namespace Flight.Base
{
    using System;

    /// <summary>
    /// With ImplicitFields.AllPublic, protobuf-net numbers the public properties in alphabetical
    /// order of their names. Renaming, adding or removing a public property can therefore change
    /// the field numbers and stop data written earlier from being read back correctly.
    /// </summary>
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class TransactionInfo
    {
        public BrokerAccount BrokerAccount { get; set; }

        public double CloseProfit { get; set; }

        public string ConfirmID { get; set; }

        public Exchange_F Exchange { get; set; }

        public string ExecutionID { get; set; }

        public DateTime ExecutionTime { get; set; }

        public double Fee { get; set; }

        public HedgeFlag HedgeFlag { get; set; }

        public Offset Offset { get; set; }

        public string OrderID { get; set; }

        public OrderSide OrderSide { get; set; }

        public string ParentOrderID { get; set; }

        public double Price { get; set; }

        public ProductClass ProductClass { get; set; }

        public string Symbol { get; set; }

        public TransactionSourceType TransactionSourceType { get; set; }

        public int Volume { get; set; }

        /// <summary>
        /// Returns a new instance with all 17 properties copied. BrokerAccount is assigned as is
        /// rather than rebuilt, so the copy and the original share it.
        /// </summary>
        public TransactionInfo DeepCopy()
        {
            return new TransactionInfo {
                BrokerAccount = this.BrokerAccount,
                ParentOrderID = this.ParentOrderID,
                OrderID = this.OrderID,
                ExecutionID = this.ExecutionID,
                Symbol = this.Symbol,
                Exchange = this.Exchange,
                OrderSide = this.OrderSide,
                Offset = this.Offset,
                Price = this.Price,
                Volume = this.Volume,
                ExecutionTime = this.ExecutionTime,
                Fee = this.Fee,
                CloseProfit = this.CloseProfit,
                ProductClass = this.ProductClass,
                ConfirmID = this.ConfirmID,
                TransactionSourceType = this.TransactionSourceType,
                HedgeFlag = this.HedgeFlag
            };
        }
    }
}
