using Flight.Base;
using System;

namespace Flight.TradeCore
{
    #region 行权委托

    #region 下单行情

    /// <summary>
    /// 下行权委托，行权交割单
    /// </summary>
    public class SymbolInfo
    {
        public string Symbol { set; get; }
        public Exchange_F Exchange { set; get; }
    }
    #endregion

    #region 下单

    /// <summary>
    /// 每次发单的参数
    /// </summary>
    public class SendExecOrderArg
    {
        /// <summary>
        /// 行情
        /// </summary>
        public string Symbol { set; get; }
        /// <summary>
        /// 交易所
        /// </summary>
        public Exchange_F Exchange { set; get; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int Quantity { set; get; }
        /// <summary>
        /// 开平方向，目前必须填写Open
        /// </summary>
        public Offset Offset { set; get; }
        /// <summary>
        /// 交易编码，目前必须填写Speculation
        /// </summary>
        public HedgeFlag HedgeFlag { set; get; }
        /// <summary>
        /// 行权委托类型
        /// </summary>
        public ActionType ActionType { set; get; }
        /// <summary>
        /// 持仓类型
        /// </summary>
        public PosSide PosSide { set; get; }
        /// <summary>
        /// 是否自动对冲平仓，（仅上海期权有效）
        /// </summary>
        public bool AutoClose { set; get; }
    }
    #endregion

    #region 撤单

    /// <summary>
    /// 撤单的参数
    /// </summary>
    public class CancelExecOrderArg
    {
        /// <summary>
        /// 合同交易委托书系统编码
        /// </summary>
        public string OrderID { set; get; }
        /// <summary>
        /// 交易所，需和下单时一致
        /// </summary>
        public Exchange_F Exchange { set; get; }
        /// <summary>
        /// 行情，需和下单时一致
        /// </summary>
        public string Symbol { set; get; }
    }
    #endregion

    #region 行权委托查询返回

    /// <summary>
    /// 行权委托查询返回
    /// </summary>
    public class ExecOrderInfo
    {
        /// <summary>
        /// 合同交易委托书系统编码 （3.2.7及以前为CT的，4.0为Native的）
        /// </summary>
        public string OrderID { set; get; }
        /// <summary>
        /// 行情
        /// </summary>
        public string Symbol { set; get; }
        /// <summary>
        /// 交易所
        /// </summary>
        public Exchange_F Exchange { set; get; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int Quantity { set; get; }
        /// <summary>
        /// 委托时间
        /// </summary>
        public DateTime OrderTime { set; get; }
        /// <summary>
        ///  行权委托状态，”accept” 已受理，
        ///  ”reject” 否决，”exercise” 已执行， ” manualinvalid” 手工无效
        /// </summary>
        public ExecOrderStatus Status { set; get; }
        /// <summary>
        /// 行权委托类型
        /// </summary>
        public ActionType ActionType { set; get; }
        /// <summary>
        /// 持仓类型
        /// </summary>
        public PosSide PosSide { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Note { set; get; }
        /// <summary>
        /// 完整流水号，与Note类似
        /// </summary>
        public string ConfirmID { set; get; }
        /// <summary>
        /// 系统报价编号
        /// </summary>
        public string ReportID { set; get; }
        /// <summary>
        /// 交易编码，目前都是Speculation
        /// </summary>
        public HedgeFlag HedgeFlag { set; get; }
        /// <summary>
        /// 柜台前置ID
        /// </summary>
        public Int32 FrontID { set; get; }
        /// <summary>
        /// 柜台SessionID
        /// </summary>
        public String SessionID { set; get; }
        /// <summary>
        /// 委托引用
        /// </summary>
        public String OrderRef { set; get; }
    }
    #endregion

    #endregion

    #region 交易成本查询

    /// <summary>
    /// 交易成本查询
    /// </summary>
    public class GetOptionTradeCostArg
    {
        /// <summary>
        /// 行情
        /// </summary>
        public string Symbol { set; get; }
        /// <summary>
        /// 交易所
        /// </summary>
        public Exchange_F Exchange { set; get; }
        /// <summary>
        /// 输入标的物价格
        /// </summary>
        public double InputPrice { set; get; }

    }
    #endregion

    #region 交易成本查询响应

    /// <summary>
    /// 交易成本查询响应
    /// </summary>
    public class OptionTradeCost
    {
        /// <summary>
        /// 行情,合约名称segment
        /// </summary>
        public string Symbol { set; get; }
        /// <summary>
        /// 交易所
        /// </summary>
        public Exchange_F Exchange { set; get; }
        /// <summary>
        /// 交易编码,目前是Speculation
        /// </summary>
        public HedgeFlag HedgeFlag { set; get; }
        /// <summary>
        /// 不变保证金
        /// </summary>
        public double FixedMargin { set; get; }
        /// <summary>
        /// 最小保证金
        /// </summary>
        public double MiniMargin { set; get; }
        /// <summary>
        /// 权利金
        /// </summary>
        public double Royalty { set; get; }
    }
    #endregion

    #region 询价
    /// <summary>
    /// 询价，仅上海期权支持
    /// </summary>
    public class ForQuoteInfo
    {
        /// <summary>
        /// 行情
        /// </summary>
        public string Symbol { set; get; }
        /// <summary>
        /// 交易所
        /// </summary>
        public Exchange_F Exchange { set; get; }
        /// <summary>
        /// 询价录入时间，格式形如“09:10:00”
        /// </summary>
        public DateTime InsertTime { set; get; }
        /// <summary>
        /// 询价状态
        /// </summary>
        public ForQuoteStatus ForQuoteStatus { set; get; }
        /// <summary>
        /// 询价状态描述
        /// </summary>
        public string StatusMsg { get; set; }
    }
    #endregion
}
