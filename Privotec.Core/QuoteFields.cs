namespace Privotec.Core
{
    /// <summary>
    /// The quote server's field descriptors, by the names the quote requests and replies use.
    /// prev_close, open, high, low, latest and transaction_amount are the descriptors of the
    /// PascalCase properties under their request names. <see cref="zero"/> is the empty field
    /// (id 0): no sort, no data.
    /// </summary>
    public static partial class QuoteFields
    {
        /// <summary>无字段（不排序）</summary>
        public static readonly QuoteField zero = new QuoteField(0, "zero", FieldDataType.Double, 1);

        /// <summary>时间（Unix时间戳）</summary>
        public static readonly QuoteField date_time = new QuoteField(1, "date_time", FieldDataType.Int64, 1);

        /// <summary>名称</summary>
        public static readonly QuoteField security_name = new QuoteField(2, "security_name", FieldDataType.STRING, 1);

        /// <summary>完整代码</summary>
        public static readonly QuoteField full_code = new QuoteField(3, "full_code", FieldDataType.STRING, 1);

        /// <summary>交易所原始代码</summary>
        public static readonly QuoteField original_code = new QuoteField(4, "original_code", FieldDataType.STRING, 1);

        /// <summary>昨收</summary>
        public static QuoteField prev_close => PrevClose;

        /// <summary>开盘价</summary>
        public static QuoteField open => Open;

        /// <summary>最高价</summary>
        public static QuoteField high => High;

        /// <summary>最低价</summary>
        public static QuoteField low => Low;

        /// <summary>最新价</summary>
        public static QuoteField latest => Latest;

        /// <summary>成交额</summary>
        public static QuoteField transaction_amount => TransactionAmount;

        /// <summary>涨停价</summary>
        public static readonly QuoteField upperlim = new QuoteField(20, "upperlim", FieldDataType.Double, 1);

        /// <summary>跌停价</summary>
        public static readonly QuoteField lowerlim = new QuoteField(21, "lowerlim", FieldDataType.Double, 1);

        /// <summary>结算价</summary>
        public static readonly QuoteField settlement_price = new QuoteField(22, "settlement_price", FieldDataType.Double, 1);

        /// <summary>昨结算</summary>
        public static readonly QuoteField pre_settlement = new QuoteField(23, "pre_settlement", FieldDataType.Double, 1);

        /// <summary>持仓量</summary>
        public static readonly QuoteField position = new QuoteField(24, "position", FieldDataType.Double, 1);

        /// <summary>昨持仓</summary>
        public static readonly QuoteField pre_posistion = new QuoteField(25, "pre_posistion", FieldDataType.Double, 1);

        /// <summary>日增仓</summary>
        public static readonly QuoteField position_increase_daily = new QuoteField(26, "position_increase_daily", FieldDataType.Double, 1);

        /// <summary>涨跌</summary>
        public static readonly QuoteField rise_amount = new QuoteField(27, "rise_amount", FieldDataType.Double, 1);

        /// <summary>涨幅</summary>
        public static readonly QuoteField rise_percentage = new QuoteField(28, "rise_percentage", FieldDataType.Double, 1);

        /// <summary>涨跌（按开盘价）</summary>
        public static readonly QuoteField rise_amount_byOpen = new QuoteField(29, "rise_amount_byOpen", FieldDataType.Double, 1);

        /// <summary>涨幅（按开盘价）</summary>
        public static readonly QuoteField rise_percentage_byOpen = new QuoteField(30, "rise_percentage_byOpen", FieldDataType.Double, 1);

        /// <summary>涨跌（按昨收）</summary>
        public static readonly QuoteField rise_amount_byPreClose = new QuoteField(31, "rise_amount_byPreClose", FieldDataType.Double, 1);

        /// <summary>涨幅（按昨收）</summary>
        public static readonly QuoteField rise_percentage_byPreClose = new QuoteField(32, "rise_percentage_byPreClose", FieldDataType.Double, 1);

        /// <summary>期货涨跌（按昨结算）</summary>
        public static readonly QuoteField futures_rise_amount = new QuoteField(33, "futures_rise_amount", FieldDataType.Double, 1);

        /// <summary>期货涨幅（按昨结算）</summary>
        public static readonly QuoteField futures_rise_percentage = new QuoteField(34, "futures_rise_percentage", FieldDataType.Double, 1);

        /// <summary>一分钟涨速</summary>
        public static readonly QuoteField futures_rise_one_minutes = new QuoteField(35, "futures_rise_one_minutes", FieldDataType.Double, 1);

        /// <summary>期现价差</summary>
        public static readonly QuoteField futures_price_diff = new QuoteField(36, "futures_price_diff", FieldDataType.Double, 1);

        /// <summary>基差</summary>
        public static readonly QuoteField futures_base_diff = new QuoteField(37, "futures_base_diff", FieldDataType.Double, 1);

        /// <summary>期货现货价</summary>
        public static readonly QuoteField futures_spot_price = new QuoteField(38, "futures_spot_price", FieldDataType.Double, 1);

        /// <summary>现货价</summary>
        public static readonly QuoteField spot_price = new QuoteField(39, "spot_price", FieldDataType.Double, 1);

        /// <summary>股指期货均价</summary>
        public static readonly QuoteField index_futures_average = new QuoteField(40, "index_futures_average", FieldDataType.Double, 1);

        /// <summary>杠杆</summary>
        public static readonly QuoteField trade_lever = new QuoteField(41, "trade_lever", FieldDataType.Double, 1);

        /// <summary>振幅</summary>
        public static readonly QuoteField amplitude = new QuoteField(42, "amplitude", FieldDataType.Double, 1);

        /// <summary>量比</summary>
        public static readonly QuoteField volume_ratio = new QuoteField(43, "volume_ratio", FieldDataType.Double, 1);

        /// <summary>内盘</summary>
        public static readonly QuoteField in_volume = new QuoteField(44, "in_volume", FieldDataType.Double, 1);

        /// <summary>外盘</summary>
        public static readonly QuoteField out_volume = new QuoteField(45, "out_volume", FieldDataType.Double, 1);

        /// <summary>成交量（手）</summary>
        public static readonly QuoteField transaction_volume_shou = new QuoteField(46, "transaction_volume_shou", FieldDataType.Double, 1);

        /// <summary>现量</summary>
        public static readonly QuoteField latest_transaction_volume = new QuoteField(47, "latest_transaction_volume", FieldDataType.Double, 1);

        /// <summary>现量（手）</summary>
        public static readonly QuoteField latest_transaction_volume_shou = new QuoteField(48, "latest_transaction_volume_shou", FieldDataType.Double, 1);

        /// <summary>成交笔数</summary>
        public static readonly QuoteField transaction_count = new QuoteField(49, "transaction_count", FieldDataType.Double, 1);

        /// <summary>成交性质</summary>
        public static readonly QuoteField volclass = new QuoteField(50, "volclass", FieldDataType.Double, 1);

        /// <summary>标记</summary>
        public static readonly QuoteField sign = new QuoteField(51, "sign", FieldDataType.Double, 1);

        /// <summary>异动类型</summary>
        public static readonly QuoteField unusual_type = new QuoteField(52, "unusual_type", FieldDataType.Double, 1);

        /// <summary>期权到期日（yyyyMMdd）</summary>
        public static readonly QuoteField option_expire_day = new QuoteField(53, "option_expire_day", FieldDataType.STRING, 1);

        /// <summary>期权行权日（yyyyMMdd）</summary>
        public static readonly QuoteField option_exercise_day = new QuoteField(54, "option_exercise_day", FieldDataType.STRING, 1);

        /// <summary>Delta</summary>
        public static readonly QuoteField delta = new QuoteField(55, "delta", FieldDataType.Double, 1);

        /// <summary>Gamma</summary>
        public static readonly QuoteField gamma = new QuoteField(56, "gamma", FieldDataType.Double, 1);

        /// <summary>Vega</summary>
        public static readonly QuoteField vega = new QuoteField(57, "vega", FieldDataType.Double, 1);

        /// <summary>Theta</summary>
        public static readonly QuoteField theta = new QuoteField(58, "theta", FieldDataType.Double, 1);

        /// <summary>Rho</summary>
        public static readonly QuoteField rho = new QuoteField(59, "rho", FieldDataType.Double, 1);

        /// <summary>前主席持仓比变化率</summary>
        public static readonly QuoteField QZXCCBHL = new QuoteField(60, "QZXCCBHL", FieldDataType.Double, 1);

        /// <summary>ETF资金流</summary>
        public static readonly QuoteField ETF_ZJZ = new QuoteField(61, "ETF_ZJZ", FieldDataType.Double, 1);

        /// <summary>创业板是否盈利</summary>
        public static readonly QuoteField IsEarningCYB = new QuoteField(62, "IsEarningCYB", FieldDataType.Double, 1);

        /// <summary>买1价</summary>
        public static readonly QuoteField bid_price_1 = new QuoteField(101, "bid_price_1", FieldDataType.Double, 1);

        /// <summary>买1量</summary>
        public static readonly QuoteField bid_count_1 = new QuoteField(111, "bid_count_1", FieldDataType.Double, 1);

        /// <summary>卖1价</summary>
        public static readonly QuoteField ask_price_1 = new QuoteField(121, "ask_price_1", FieldDataType.Double, 1);

        /// <summary>卖1量</summary>
        public static readonly QuoteField ask_count_1 = new QuoteField(131, "ask_count_1", FieldDataType.Double, 1);

        /// <summary>买2价</summary>
        public static readonly QuoteField bid_price_2 = new QuoteField(102, "bid_price_2", FieldDataType.Double, 1);

        /// <summary>买2量</summary>
        public static readonly QuoteField bid_count_2 = new QuoteField(112, "bid_count_2", FieldDataType.Double, 1);

        /// <summary>卖2价</summary>
        public static readonly QuoteField ask_price_2 = new QuoteField(122, "ask_price_2", FieldDataType.Double, 1);

        /// <summary>卖2量</summary>
        public static readonly QuoteField ask_count_2 = new QuoteField(132, "ask_count_2", FieldDataType.Double, 1);

        /// <summary>买3价</summary>
        public static readonly QuoteField bid_price_3 = new QuoteField(103, "bid_price_3", FieldDataType.Double, 1);

        /// <summary>买3量</summary>
        public static readonly QuoteField bid_count_3 = new QuoteField(113, "bid_count_3", FieldDataType.Double, 1);

        /// <summary>卖3价</summary>
        public static readonly QuoteField ask_price_3 = new QuoteField(123, "ask_price_3", FieldDataType.Double, 1);

        /// <summary>卖3量</summary>
        public static readonly QuoteField ask_count_3 = new QuoteField(133, "ask_count_3", FieldDataType.Double, 1);

        /// <summary>买4价</summary>
        public static readonly QuoteField bid_price_4 = new QuoteField(104, "bid_price_4", FieldDataType.Double, 1);

        /// <summary>买4量</summary>
        public static readonly QuoteField bid_count_4 = new QuoteField(114, "bid_count_4", FieldDataType.Double, 1);

        /// <summary>卖4价</summary>
        public static readonly QuoteField ask_price_4 = new QuoteField(124, "ask_price_4", FieldDataType.Double, 1);

        /// <summary>卖4量</summary>
        public static readonly QuoteField ask_count_4 = new QuoteField(134, "ask_count_4", FieldDataType.Double, 1);

        /// <summary>买5价</summary>
        public static readonly QuoteField bid_price_5 = new QuoteField(105, "bid_price_5", FieldDataType.Double, 1);

        /// <summary>买5量</summary>
        public static readonly QuoteField bid_count_5 = new QuoteField(115, "bid_count_5", FieldDataType.Double, 1);

        /// <summary>卖5价</summary>
        public static readonly QuoteField ask_price_5 = new QuoteField(125, "ask_price_5", FieldDataType.Double, 1);

        /// <summary>卖5量</summary>
        public static readonly QuoteField ask_count_5 = new QuoteField(135, "ask_count_5", FieldDataType.Double, 1);
    }
}
