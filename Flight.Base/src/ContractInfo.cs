namespace Flight.Base
{
    public class ContractInfo
    {
        /// <summary>
        /// 合约代码
        /// </summary>
        private string _Symbol;
        /// <summary>
        /// 合约代码
        /// </summary>
        public string Symbol { get { return _Symbol; } set { _Symbol = value; } }

        /// <summary>The quote side's code, market, display code and variety of the contract (code DB).</summary>
        public string Code { get; set; }
        public string MarketCode { get; set; }
        public string DisplayCode { get; set; }
        public string VarietyCode { get; set; }

        private Exchange_F _Exchange;
        /// <summary>
        /// 交易所
        /// </summary>
        public Exchange_F Exchange { get { return _Exchange; } set { _Exchange = value; } }

        private string _ContractName;
        /// <summary>
        /// 合约名称
        /// </summary>
        public string ContractName { get { return _ContractName; } set { _ContractName = value; } }

        private ProductClass _ProductClass;
        /// <summary>
        /// 产品类型
        /// </summary>
        public ProductClass ProductClass { get { return _ProductClass; } set { _ProductClass = value; } }

        /// <summary>
        /// Held as a double, so a non-integer face value fits.
        /// </summary>
        private double _Lots;
        /// <summary>
        /// 合约面值
        /// </summary>
        public double Lots { get { return _Lots; } set { _Lots = value; } }

        /// <summary>
        /// Smallest price move. Valid prices are whole multiples of this step.
        /// </summary>
        private double _PricStep;
        /// <summary>
        /// 最小变动
        /// </summary>
        public double PricStep { get { return _PricStep; } set { _PricStep = value; } }

        /// <summary>
        /// YYYYMMDD
        /// 创建日
        /// </summary>
        private int _CreateDate;
        /// <summary>
        /// YYYYMMDD
        /// 创建日
        /// </summary>
        public int CreateDate { get { return _CreateDate; } set { _CreateDate = value; } }

        /// <summary>
        ///  YYYYMMDD
        /// 上市日
        /// </summary>
        private int _OpenDate;
        /// <summary>
        /// YYYYMMDD
        /// 上市日
        /// </summary>
        public int OpenDate { get { return _OpenDate; } set { _OpenDate = value; } }

        /// <summary>
        /// YYYYMMDD
        /// 到期日
        /// </summary>
        private int _ExpireDate;
        /// <summary>
        /// YYYYMMDD
        /// 到期日
        /// </summary>
        public int ExpireDate { get { return _ExpireDate; } set { _ExpireDate = value; } }

        /// <summary>
        /// YYYYMMDD
        /// 开始交割日
        /// </summary>
        private int _StartDelivDate;
        /// <summary>
        /// YYYYMMDD
        /// 开始交割日
        /// </summary>
        public int StartDelivDate { get { return _StartDelivDate; } set { _StartDelivDate = value; } }

        /// <summary>
        /// YYYYMMDD
        /// 结束交割日
        /// </summary>
        private int _EndDelivDate;
        /// <summary>
        /// YYYYMMDD
        /// 结束交割日
        /// </summary>
        public int EndDelivDate { get { return _EndDelivDate; } set { _EndDelivDate = value; } }

        /// <summary>
        /// Defaults to false until set, so a new ContractInfo reads as not tradable.
        /// </summary>
        private bool _IsTrading;
        /// <summary>
        /// 是否可交易
        /// </summary>
        public bool IsTrading { get { return _IsTrading; } set { _IsTrading = value; } }

        /// <summary>
        /// Long and short ratios are kept apart because a contract may charge different margin per
        /// side. Both default to 0 until filled.
        /// </summary>
        private double _LongMarginRatio;
        /// <summary>
        /// 多头保证金率
        /// </summary>
        public double LongMarginRatio { get { return _LongMarginRatio; } set { _LongMarginRatio = value; } }

        private double _ShortMarginRatio;
        /// <summary>
        /// 空头保证金率
        /// </summary>
        public double ShortMarginRatio { get { return _ShortMarginRatio; } set { _ShortMarginRatio = value; } }

        /// <summary>
        /// Both limit-order volume bounds default to 0 until filled. Callers comparing an order
        /// size against them should expect that.
        /// </summary>
        private int _MaxLimitOrderVolume;
        /// <summary>
        /// 限价单最大数量
        /// </summary>
        public int MaxLimitOrderVolume { get { return _MaxLimitOrderVolume; } set { _MaxLimitOrderVolume = value; } }

        private int _MinLimitOrderVolume;
        /// <summary>
        /// 限价单最小数量
        /// </summary>
        public int MinLimitOrderVolume { get { return _MinLimitOrderVolume; } set { _MinLimitOrderVolume = value; } }

        public ContractInfo()
        {
        }
    }
}
