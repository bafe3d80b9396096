/*
 * Protobuf contract for a futures stop order that also converts to and from the pipe-separated
 * text of the forwarding platform. Init reads an incoming text of at least eleven fields, while
 * ToFlightString writes a shorter text led by the operation type for the trading service, so the
 * two layouts are not mirror images.
 */
using Privotec.Util;
using ProtoBuf;
using System;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// 期货止损单
    /// </summary>
    [ProtoContract]
    public class FutureStopOrder
    {
        /// <summary>
        /// 止损单ID
        /// </summary>
        [ProtoMember(1)]
        public string StopID { get; set; }
        /// <summary>
        /// 交易所
        /// </summary>
        [ProtoMember(2)]
        public string Market { get; set; }
        /// <summary>
        /// 合约
        /// </summary>
        [ProtoMember(3)]
        public string Code { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [ProtoMember(4)]
        public string Volumn { get; set; }
        /// <summary>
        /// 止损/止盈
        /// </summary>
        [ProtoMember(5)]
        public string StopType { get; set; }
        /// <summary>
        /// 多单止损
        /// </summary>
        [ProtoMember(6)]
        public string OrderSide { get; set; }
        /// <summary>
        /// 止损价格
        /// </summary>
        [ProtoMember(7)]
        public double TriggerPx { get; set; }
        /// <summary>
        /// 市价挂单
        /// </summary>
        [ProtoMember(8)]
        public string OrderType { get; set; }
        /// <summary>
        /// 模拟单
        /// </summary>
        [ProtoMember(9)]
        public bool IsMoNi { get; set; }
        /// <summary>
        /// 改单,撤单
        /// </summary>
        [ProtoMember(10)]
        public DataOperateTypes operateType { get; set; }
        /// <summary>
        /// 追市单跳动
        /// </summary>
        [ProtoMember(11)]
        public string DynamicTrackUnit { get; set; }
        /// <summary>
        /// 止损触发方式  0  最新价 1 标记价
        /// </summary>
        [ProtoMember(12)]
        public string StopTriggerPriceType { get; set; }

        /// <summary>
        /// 从转发平台推送的止损单字符串解析对象
        /// </summary>
        /// <param name="stopOrderStr">止损单字符串</param>
        public void Init(string stopOrderStr)
        {
            // Split runs outside the try block, so a null string throws to the caller instead of
            // being logged.
            string[] parts = stopOrderStr.Split('|');
            try
            {
                // parts[4] is read before any field is set, so a text with fewer than five fields
                // changes nothing; a non-numeric price leaves TriggerPx at 0 because TryParse's
                // result is ignored.
                double.TryParse(parts[4], out var triggerPrice);
                StopID = parts[0];
                Code = parts[1];
                StopType = parts[2];
                OrderSide = parts[3];
                TriggerPx = triggerPrice;
                Volumn = parts[5];
                OrderType = parts[6];
                // Only the exact, case-sensitive text True sets IsMoNi; true or any other value
                // gives false.
                IsMoNi = parts[7].Equals("True");
                Market = parts[8];
                DynamicTrackUnit=parts[9];
                StopTriggerPriceType = parts[10];
            }
            catch (Exception he)
            {
                // Reached on a missing field; assignments made before the failing index stay in
                // place, leaving the object partly updated.
                LogHelper.Quote.LogError(he.Message);
            }
        }

        /// <summary>
        /// 用于转发平台的止损单字符串通知交易服务
        /// </summary>
        /// <returns></returns>
        public string ToFlightString()
        {
            var stopOrderStr = "";
            try
            {
                // Writes operateType as its integer value, then StopID, Code, StopType, OrderSide,
                // TriggerPx and Volumn; Market, OrderType and the other fields read by Init are
                // not sent.
                stopOrderStr = $"{(int)operateType}|{this.StopID}|{this.Code}|{this.StopType}|{this.OrderSide}" +
                $"|{this.TriggerPx}|{this.Volumn}";
            }
            catch (Exception he)
            {
                LogHelper.Quote.LogError(he.Message);
            }
            return stopOrderStr;
        }
    }
}
