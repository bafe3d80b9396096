/*
 * Protobuf contract for a futures condition order, with parsing from and formatting to the
 * pipe-separated text of the forwarding platform and a helper that names the order's side for
 * display. Init splits the condition text into type and price and remembers the first values seen
 * in the Source properties, whose private setters mean they change only through Init or
 * deserialization. ToFlightString rejoins type and price, so a type ending with '=' followed by
 * the price reproduces the original condition text.
 */
using Privotec.Util;
using ProtoBuf;
using System;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public class FuturesConditionOrder
    {
        /// <summary>
        /// 条件单ID
        /// </summary>
        [ProtoMember(1)]
        public string ConditionID { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        [ProtoMember(2)]
        public string Code { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        [ProtoMember(3)]
        public string Market { get; set; }

        /// <summary>
        /// 条件类型
        /// 因添加了右键菜单止损止盈功能，单子可能会修改原条件类型，而单子Id不回变，此时原条件单列表中条件类型已与单子条件类型不一致，导致客户端渲染出错
        /// 在原条件类型上增加SourceConditionType, 增加了单子时保存原条件类型(表格显示条件类型使用SourceConditionType)
        /// </summary>
        [ProtoMember(4)]
        public string ConditionType { get; set; }

        /// <summary>
        /// 原条件类型, 增加SourceConditionType, 当单子被修改条件类型时，增加了单子时保存原条件类型
        /// </summary>
        [ProtoMember(5)]
        public string SourceConditionType { get; private set; }

        /// <summary>
        /// 触发价格
        /// </summary>
        [ProtoMember(6)]
        public string ConditionPrice { get; set; }

        /// <summary>
        /// 原触发条件, 增加SourceConditionPrice, 当单子被修改条件类型/触发价格时，增加了单子时保存原条件价格
        /// </summary>
        [ProtoMember(7)]
        public string SourceConditionPrice { get; private set; }

        /// <summary>
        /// 买卖标志
        /// 1 买 2 卖
        /// </summary>
        [ProtoMember(8)]
        public int direction { get; set; }

        /// <summary>
        /// 开平标志
        /// 1 开 2 平
        /// </summary>
        [ProtoMember(9)]
        public int OffsetFlag { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        [ProtoMember(10)]
        public int Volumn { get; set; }

        /// <summary>
        /// 委托类型
        /// </summary>
        [ProtoMember(11)]
        public int PricType { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        [ProtoMember(12)]
        public double LimitPrice { get; set; }

        /// <summary>
        /// 是否反手
        /// </summary>
        [ProtoMember(13)]
        public bool IsReverse { get; set; }

        /// <summary>
        /// 是否模拟
        /// </summary>
        [ProtoMember(14)]
        public bool IsMoni { get; set; }

        /// <summary>
        /// 止损标示等用途
        /// </summary>
        [ProtoMember(15)]
        public string StopType { get; set; }

        /// <summary>
        /// 单子状态，0 初始，1等待中，2成功下单，3失败，等用途
        /// </summary>
        [ProtoMember(16)]
        public DataOperateTypes operateType { get; set; }

        public void Init(string conditionOrder)
        {
            // Split runs outside the try block, so a null text throws to the caller rather than
            // being logged.
            string[] parts = conditionOrder.Split('|');
            try
            {
                ConditionID = parts[0];
                Code = parts[1];
                Market = parts[2];
                var condition = parts[3]; // 新建任务时：条件价格等于 最新价=1234  最新价大于等于=1232
                if (!string.IsNullOrWhiteSpace(condition)) // 修改任务时：条件价格等于 最新价大于等于=1232	最新价大于等于=1232 解析Id/OptionType/Code/Message 会很错误
                {
                    // The split keeps the first '=' in the type: for A>=1232 the type becomes A>=
                    // and the price 1232. With no '=', IndexOf gives -1, so the type is empty and
                    // the whole text becomes the price.
                    var index = condition.IndexOf('=');
                    ConditionType = condition.Substring(0, index+1);
                    // The ?? keeps the values from the first Init on this instance, so a later
                    // Init with a changed condition updates ConditionType and ConditionPrice but
                    // not the Source copies.
                    SourceConditionType = SourceConditionType ?? ConditionType;
                    ConditionPrice = condition.Substring(index+1);
                    SourceConditionPrice = SourceConditionPrice ?? ConditionPrice;
                }
                direction = Convert.ToInt32(parts[4]);
                OffsetFlag = Convert.ToInt32(parts[5]);
                Volumn = Convert.ToInt32(parts[6]);
                PricType = Convert.ToInt32(parts[7]);
                LimitPrice = Convert.ToDouble(parts[8]);
                IsReverse = Convert.ToBoolean(parts[9]);
                IsMoni = Convert.ToBoolean(parts[10]);
                StopType = parts[11];
            }
            catch (Exception he)
            {
                APMLogger.AddQuoteExceptionAndLocal(he, "FuturesConditionOrder.QuoteConditionOrder.Init", "");
            }
        }

        /// <summary>
        /// 生成条件单等状态下转发平台所需要的条件单字符串
        /// </summary>
        /// <returns></returns>
        public string ToFlightString()
        {
            string conditionStr = "";
            try
            {
                // Same order as Init's text but led by the operateType integer and ending at
                // IsReverse, so IsMoni and StopType are not sent.
                conditionStr = $"{(int)operateType}|{this.ConditionID}|{this.Code}" +
                $"|{this.Market}|{this.ConditionType + this.ConditionPrice}|{this.direction}" +
                $"|{this.OffsetFlag}|{this.Volumn}" +
                $"|{this.PricType}|{this.LimitPrice}|{this.IsReverse.ToString()}";
            }
            catch (Exception he)
            {
                APMLogger.AddQuoteExceptionAndLocal(he, "FuturesConditionOrder.ToFlightString", "");
            }
            return conditionStr;
        }

        /// <summary>
        /// 生成条件单等状态下委托名称
        /// </summary>
        /// <returns></returns>
        public string GetDirString()
        {
            string result = string.Empty;
            // 开仓下单
            if (OffsetFlag == 1)
            {
                result = direction == 1 ? "买" : "卖";
            }
            // 平仓下单，这时候direction代表的持仓方向
            else
            {
                // 是反手委托
                if (IsReverse)
                {
                    result = direction == 1 ? "反多" : "反空";
                }
                // 不是反手委托
                else
                {
                    // For a closing order with direction 1 and IsReverse false the text is 平空; any
                    // direction other than 1 gives 平多.
                    result = direction == 1 ? "平空" : "平多";
                }
            }
            return result;
        }
    }
}
