/*
 * Describes one open position, with where and when it was opened, its price and volume, the closed
 * volume, costs, profit figures and a PositionInfoEx with per-position ratios. Every property is a
 * plain get/set over a private field. Only priceDiff and positionInfoEx have defaults other than
 * the type default. DeepCopy builds an independent copy of every property, and it is the one place
 * that must be updated when a property is added.
 */
namespace Flight.Base
{
    using System;

    public class PositionDetail
    {
        /// <summary>
        /// Null until set. DeepCopy copies it across as the same value instead of rebuilding it, so
        /// a detail and its copy refer to one BrokerAccount.
        /// </summary>
        private BrokerAccount brokerAccount;
        /// <summary>
        /// Like openTradingDay, this is DateTime.MinValue until set, so a zero date means the value
        /// was never filled in.
        /// </summary>
        private DateTime openDate;
        private string executionId;
        private string orderId;
        private string symbol;
        private Exchange_F exchange;
        private OrderSide orderSide;
        private PosSide posSide;
        private double openPrice;
        private int volume;
        private ProductClass productClass;
        private int closeVolume;
        private DateTime openTradingDay;
        /// <summary>
        /// Starts as NaN rather than 0. Until it is set, any sum that uses PriceDiff gives NaN and
        /// every comparison with it is false. For example, 5 &gt; PriceDiff and 5 &lt;= PriceDiff
        /// are both false. DeepCopy passes NaN through unchanged.
        /// </summary>
        private double priceDiff = double.NaN;
        /// <summary>
        /// Created up front so that PositionInfoEx is never null on a new instance. DeepCopy reads
        /// ProfitUnit, ProfitRatio and FundRatio from it without a null check, so it needs this to
        /// be non-null. Assigning null through the property removes that guarantee.
        /// </summary>
        private PositionInfoEx positionInfoEx = new PositionInfoEx();
        private double margin;
        private double fee;
        private double closeProfit;
        private HedgeFlag hedgeFlag;
        private double marketValue;
        private double dropIncomeFloat;
        private double dropIncome;

        public BrokerAccount BrokerAccount
        {
            get
            {
                return this.brokerAccount;
            }
            set
            {
                this.brokerAccount = value;
            }
        }

        public double CloseProfit
        {
            get
            {
                return this.closeProfit;
            }
            set
            {
                this.closeProfit = value;
            }
        }

        public int CloseVolume
        {
            get
            {
                return this.closeVolume;
            }
            set
            {
                this.closeVolume = value;
            }
        }

        public double DropIncome
        {
            get
            {
                return this.dropIncome;
            }
            set
            {
                this.dropIncome = value;
            }
        }

        public double DropIncomeFloat
        {
            get
            {
                return this.dropIncomeFloat;
            }
            set
            {
                this.dropIncomeFloat = value;
            }
        }

        public Exchange_F Exchange
        {
            get
            {
                return this.exchange;
            }
            set
            {
                this.exchange = value;
            }
        }

        public string ExecutionID
        {
            get
            {
                return this.executionId;
            }
            set
            {
                this.executionId = value;
            }
        }

        public double Fee
        {
            get
            {
                return this.fee;
            }
            set
            {
                this.fee = value;
            }
        }

        public HedgeFlag HedgeFlag
        {
            get
            {
                return this.hedgeFlag;
            }
            set
            {
                this.hedgeFlag = value;
            }
        }

        public double Margin
        {
            get
            {
                return this.margin;
            }
            set
            {
                this.margin = value;
            }
        }

        public double MarketValue
        {
            get
            {
                return this.marketValue;
            }
            set
            {
                this.marketValue = value;
            }
        }

        public DateTime OpenDate
        {
            get
            {
                return this.openDate;
            }
            set
            {
                this.openDate = value;
            }
        }

        public double OpenPrice
        {
            get
            {
                return this.openPrice;
            }
            set
            {
                this.openPrice = value;
            }
        }

        public DateTime OpenTradingDay
        {
            get
            {
                return this.openTradingDay;
            }
            set
            {
                this.openTradingDay = value;
            }
        }

        public string OrderID
        {
            get
            {
                return this.orderId;
            }
            set
            {
                this.orderId = value;
            }
        }

        public OrderSide OrderSide
        {
            get
            {
                return this.orderSide;
            }
            set
            {
                this.orderSide = value;
            }
        }

        /// <summary>
        /// The setter keeps the given object itself. If two details are given the same
        /// PositionInfoEx, a change made through one shows in the other until DeepCopy splits them.
        /// </summary>
        public PositionInfoEx PositionInfoEx
        {
            get
            {
                return this.positionInfoEx;
            }
            set
            {
                this.positionInfoEx = value;
            }
        }

        public PosSide PosSide
        {
            get
            {
                return this.posSide;
            }
            set
            {
                this.posSide = value;
            }
        }

        /// <summary>
        /// Reads NaN on a detail that never had it set; see the field's default.
        /// </summary>
        public double PriceDiff
        {
            get
            {
                return this.priceDiff;
            }
            set
            {
                this.priceDiff = value;
            }
        }

        public ProductClass ProductClass
        {
            get
            {
                return this.productClass;
            }
            set
            {
                this.productClass = value;
            }
        }

        public string Symbol
        {
            get
            {
                return this.symbol;
            }
            set
            {
                this.symbol = value;
            }
        }

        public int Volume
        {
            get
            {
                return this.volume;
            }
            set
            {
                this.volume = value;
            }
        }

        /// <summary>
        /// Returns a new detail with all 22 properties set from this one. Strings, numbers, dates
        /// and enums are copied as values. PositionInfoEx is rebuilt as a new object with its three
        /// ratios, so changing the copy's ratios leaves this detail untouched. A property added to
        /// the class is not copied unless it is also listed in this initializer.
        /// </summary>
        public PositionDetail DeepCopy()
        {
            // BrokerAccount is the one reference member that is not rebuilt. It is assigned as is,
            // unlike in TradeAccount.DeepCopy, so changes to its members show in both the original
            // and the copy.
            return new PositionDetail {
                BrokerAccount = this.BrokerAccount,
                OpenDate = this.OpenDate,
                ExecutionID = this.ExecutionID,
                OrderID = this.OrderID,
                Symbol = this.Symbol,
                Exchange = this.Exchange,
                OrderSide = this.OrderSide,
                PosSide = this.PosSide,
                OpenPrice = this.OpenPrice,
                Volume = this.Volume,
                CloseVolume = this.CloseVolume,
                OpenTradingDay = this.OpenTradingDay,
                PriceDiff = this.PriceDiff,
                Margin = this.Margin,
                Fee = this.Fee,
                CloseProfit = this.CloseProfit,
                PositionInfoEx = new PositionInfoEx {
                    ProfitUnit = this.PositionInfoEx.ProfitUnit,
                    ProfitRatio = this.PositionInfoEx.ProfitRatio,
                    FundRatio = this.PositionInfoEx.FundRatio
                },
                HedgeFlag = this.HedgeFlag,
                ProductClass = this.ProductClass,
                MarketValue = this.MarketValue,
                DropIncomeFloat = this.DropIncomeFloat,
                DropIncome = this.DropIncome
            };
        }
    }
}
