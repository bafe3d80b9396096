namespace Flight.Quote
{
    /// <summary>
    /// Common quote record filled by both adapters. Prices start as NaN so an unset field can be
    /// told apart from a real 0, while adapters write 0 for out-of-band prices.
    /// </summary>
    public class QuoteInfo
    {
        /// <summary>
        /// 商品代码
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 申卖价一
        /// </summary>
        public double AskPrice1 { get; set; } = double.NaN;

        /// <summary>
        /// 申卖价二
        /// </summary>
        public double AskPrice2 { get; set; } = double.NaN;

        /// <summary>
        /// 申卖价三
        /// </summary>
        public double AskPrice3 { get; set; } = double.NaN;

        /// <summary>
        /// 申卖价四
        /// </summary>
        public double AskPrice4 { get; set; } = double.NaN;

        /// <summary>
        /// 申卖价五
        /// </summary>
        public double AskPrice5 { get; set; } = double.NaN;

        /// <summary>
        /// 申卖量一
        /// </summary>
        public int AskVolume1 { get; set; }

        /// <summary>
        /// 申卖量二
        /// </summary>
        public int AskVolume2 { get; set; }

        /// <summary>
        /// 申卖量三
        /// </summary>
        public int AskVolume3 { get; set; }

        /// <summary>
        /// 申卖量四
        /// </summary>
        public int AskVolume4 { get; set; }

        /// <summary>
        /// 申卖量五
        /// </summary>
        public int AskVolume5 { get; set; }

        /// <summary>
        /// 申买价一
        /// </summary>
        public double BidPrice1 { get; set; } = double.NaN;

        /// <summary>
        /// 申买价二
        /// </summary>
        public double BidPrice2 { get; set; } = double.NaN;

        /// <summary>
        /// 申买价三
        /// </summary>
        public double BidPrice3 { get; set; } = double.NaN;

        /// <summary>
        /// 申买价四
        /// </summary>
        public double BidPrice4 { get; set; } = double.NaN;

        /// <summary>
        /// 申买价五
        /// </summary>
        public double BidPrice5 { get; set; } = double.NaN;

        /// <summary>
        /// 申买量一
        /// </summary>
        public int BidVolume1 { get; set; }

        /// <summary>
        /// 申买量二
        /// </summary>
        public int BidVolume2 { get; set; }

        /// <summary>
        /// 申买量三
        /// </summary>
        public int BidVolume3 { get; set; }

        /// <summary>
        /// 申买量四
        /// </summary>
        public int BidVolume4 { get; set; }

        /// <summary>
        /// 申买量五
        /// </summary>
        public int BidVolume5 { get; set; }

        /// <summary>
        /// 上限价
        /// </summary>
        public double UpperLimitPx { get; set; } = double.NaN;

        /// <summary>
        /// 下限价
        /// </summary>
        public double LowerLimitPx { get; set; } = double.NaN;

        /// <summary>
        /// 现价
        /// </summary>
        public double LastPrice { get; set; } = double.NaN;

        /// <summary>
        /// Ratio of Rise to the previous settlement, not a percentage figure; infinite or NaN when
        /// that settlement is 0.
        /// </summary>
        public double RisePercent { get; set; }

        /// <summary>
        /// Last price minus previous settlement, not minus previous close.
        /// </summary>
        public double Rise { get; set; }

        /// <summary>
        /// 昨收价
        /// </summary>
        public double PreClosePx { get; set; } = double.NaN;

        /// <summary>
        /// 昨结算价
        /// </summary>
        public double PreSettlementPx { get; set; } = double.NaN;

        /// <summary>
        /// 开盘价
        /// </summary>
        public double OpenPrice { get; set; } = double.NaN;

        /// <summary>
        /// 结算价格
        /// </summary>
        public double SettlementPx { get; set; } = double.NaN;

        /// <summary>
        /// 昨持仓
        /// </summary>
        public int PrePosition { get; set; }

        /// <summary>
        /// 总持仓
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// 总成交量
        /// </summary>
        public int Volume { get; set; }

        /// <summary>
        /// 今日持仓
        /// </summary>
        public int TodayPosition { get; set; }
    }
}
