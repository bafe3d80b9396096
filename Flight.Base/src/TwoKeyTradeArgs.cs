/*
 * Plain values for a two-step trade: order ID, price, volume, order time, offset and hedge flag,
 * with no protobuf attributes.
 */
using System;

namespace Flight.Base
{
    /// <summary>
    /// 两步交易用到的参数
    /// </summary>
    public class TwoKeyTradeArgs
    {
        public string OrderID { get; set; }
        public double Price { get; set; }
        public int Volume { get; set; }
        public DateTime OrderTime { get; set; }
        public Offset Offset { get; set; }
        public HedgeFlag HedgeFlag { get; set; }
    }
}
