/*
 * Holds per-variety trading reference data as plain settable properties with no validation: a
 * VarietyInfo carries market, product class, naming, lot size, tick and unit fields, and its
 * TradeTimeList groups TradeTimeSpan entries, each a start and end time of day with a
 * night-session flag. Nothing here computes or checks values, so whatever fills the object decides
 * whether they agree.
 */
using System;
using System.Collections.Generic;

namespace Flight.Base
{    
    /// <summary>
    /// 品种信息
    /// </summary>
    public class VarietyInfo
    {
        /// <summary>
        /// 市场
        /// </summary>
        private Exchange_F market;
        public Exchange_F Market
        {
            get { return market; }
            set { market = value; }
        }

        /// <summary>
        /// Defaults to Futures, so an instance whose loader never sets the class reads as a futures
        /// variety.
        /// </summary>
        private ProductClass productClass = ProductClass.Futures;
        public ProductClass ProductClass
        {
            get { return productClass; }
            set { productClass = value; }
        }
        /// <summary>
        /// 品种类型
        /// </summary>
        private string type;
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>Exchange's own variety code, as the variety list gives it.</summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 品种名称
        /// </summary>
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// 交易每手数量
        /// </summary>
        private double tradeUnit;
        /// <summary>
        /// Stored as a double with no range check, so zero or negative values pass through
        /// unchanged to anything that multiplies by it.
        /// </summary>
        public double TradeUnit
        {
            get { return tradeUnit; }
            set { tradeUnit = value; }
        }

        /// <summary>
        /// 点差，每跳 = 1*10^-n
        /// </summary>
        private double bidUnit;
        public double BidUnit
        {
            get { return bidUnit; }
            set { bidUnit = value; }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        private string unitName;
        public string UnitName
        {
            get { return unitName; }
            set { unitName = value; }
        }

        /// <summary>
        /// 报价单位
        /// </summary>
        private string priceUnit;
        public string PriceUnit
        {
            get { return priceUnit; }
            set { priceUnit = value; }
        }

        /// <summary>
        /// 最小报价单位
        /// </summary>
        private double priceStep;
        public double PriceStep
        {
            get { return priceStep; }
            set { priceStep = value; }
        }

        /// <summary>
        /// 是否支持夜盘
        /// </summary>
        private bool isNightTrading = true;
        /// <summary>
        /// Defaults to true and is not derived from TradeTimeList, so a variety can claim night
        /// trading while its list holds no span with IsNight set, or the reverse.
        /// </summary>
        public bool IsNightTrading
        {
            get { return isNightTrading; }
            set { isNightTrading = value; }
        }

        /// <summary>
        /// 交易时间段
        /// </summary>
        private List<TradeTimeSpan> tradeTimeList;
        /// <summary>
        /// Starts null rather than empty, so readers must check for null before iterating; the
        /// setter keeps the caller's list reference, so later changes to that list show here.
        /// </summary>
        public List<TradeTimeSpan> TradeTimeList
        {
            get { return tradeTimeList; }
            set { tradeTimeList = value; }
        }
    }

    /// <summary>
    /// 交易时间段
    /// </summary>
    public class TradeTimeSpan
    {
        /// <summary>
        /// 开市时间
        /// </summary>
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// 闭市时间
        /// </summary>
        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// 是否夜盘
        /// </summary>
        public bool IsNight { get; set; } = false;
    }

}
