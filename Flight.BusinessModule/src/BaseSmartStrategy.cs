using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Flight.BusinessModule
{
    /// <summary>
    /// The base of the smart split orders: it places one slice per Excute, as the subclass sizes
    /// and prices it (GetOrderHandsAndPrice) once the subclass lets it (IsCanExecute), follows the
    /// slices' reports from the trade service, and counts what is left, filled and done. A slice
    /// that ends cancelled or refused gives its unfilled lots back to LeftVolume. With follow-up
    /// set (IFollowOrder), a slice still working after SettedPeriod seconds is cancelled and its
    /// lots go out again FollowUpPoints ticks nearer the market, at most FollowUpTimes times.
    /// </summary>
    public abstract class BaseSmartStrategy : ISmartTrade
    {
        private static int _lastID;
        private readonly object _volumeLock = new object();
        private readonly ConcurrentDictionary<string, OrderInfo> _slices = new ConcurrentDictionary<string, OrderInfo>();
        private readonly ConcurrentDictionary<string, OrderInfo> _earlyReports = new ConcurrentDictionary<string, OrderInfo>();
        private readonly Random _handRandom = new Random();
        private int _filled;
        private int _followedTimes;
        private int _followVolume;
        private int _excuting;
        private int _subscribed;

        protected BaseSmartStrategy(BaseSmartTradeConfig baseSmartTradeConfig)
        {
            ID = Interlocked.Increment(ref _lastID);
            BaseSmartTradeConfig = baseSmartTradeConfig;
            BrokerAccount = baseSmartTradeConfig.BrokerAccount;
            HedgeFlag = baseSmartTradeConfig.HedgeFlag;
            LeftVolume = baseSmartTradeConfig.TotalVolume;
            CreateTime = DateTime.Now;
            BeginTime = CreateTime;
            Status = SmartTradeStrategyStatusType.IsRunning;
            // Before the first slice the previous one counts as wholly filled, so every release
            // rule lets the first slice go.
            LastOrderInfo = new OrderInfo { Quantity = 1, Filled = 1, Status = OrderStatus.AllDealed };
        }

        public BrokerAccount BrokerAccount { get; set; }

        public int ID { get; }

        public BaseSmartTradeConfig BaseSmartTradeConfig { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public SmartTradeType SmartTradeType { get; set; }

        public SmartTradeStrategyStatusType Status { get; set; }

        public HedgeFlag HedgeFlag { get; set; }

        /// <summary>
        /// The filled share of TotalVolume, 0 to 1.
        /// </summary>
        public double Progress
        {
            get
            {
                var total = BaseSmartTradeConfig.TotalVolume;
                return total <= 0 ? 1 : Math.Min(1, (double)_filled / total);
            }
        }

        /// <summary>
        /// Lots not yet sent in a working slice or filled.
        /// </summary>
        protected int LeftVolume { get; set; }

        /// <summary>
        /// The last slice sent, as its reports update it.
        /// </summary>
        protected OrderInfo LastOrderInfo { get; set; }

        protected DateTime LastOrderTime { get; set; } = DateTime.MinValue;

        protected bool IsFollowUp { get; set; }

        protected int FollowUpPoints { get; set; }

        protected int FollowUpTimes { get; set; }

        /// <summary>
        /// Seconds a slice may work before it is followed up.
        /// </summary>
        protected int SettedPeriod { get; set; }

        protected IConfigAccessor ConfigAccessor => AppService.ConfigAccessor;

        public abstract bool IsCanExecute { get; }

        public abstract bool GetOrderHandsAndPrice(out int volume, out double price);

        public abstract string GetStrategyConfigString();

        public string GetConfigString()
        {
            return GetStrategyConfigString();
        }

        protected int GetRandomHand(int min, int max)
        {
            if (max < min)
            {
                max = min;
            }
            return _handRandom.Next(min, max + 1);
        }

        protected string GetTransactionTypeString(TransactionType type, int ratio, int timeInterval)
        {
            switch (type)
            {
                case TransactionType.RatioTransaction:
                    return type.GetEnumDescription() + "," + ratio + "%";
                case TransactionType.TransactionInterval:
                    return type.GetEnumDescription() + "," + timeInterval + "s";
                case TransactionType.RatioOrIntervalTransaction:
                    return type.GetEnumDescription() + "," + ratio + "%," + timeInterval + "s";
                default:
                    return type.GetEnumDescription();
            }
        }

        /// <summary>
        /// A last slice that ended cancelled or refused gives back its unfilled lots and lets the
        /// next slice go.
        /// </summary>
        protected void CheckLastOrderInfoStatus()
        {
            var last = LastOrderInfo;
            if (last != null && (last.Status == OrderStatus.AllCancelled || last.Status == OrderStatus.Rejected))
            {
                LastOrderInfo = new OrderInfo { Quantity = 1, Filled = 1, Status = OrderStatus.AllDealed };
            }
        }

        /// <summary>
        /// One step: follows up a stale slice, or sends the next one.
        /// </summary>
        public async Task Excute()
        {
            if (Status != SmartTradeStrategyStatusType.IsRunning || Interlocked.Exchange(ref _excuting, 1) == 1)
            {
                return;
            }
            OrderInfo early = null;
            try
            {
                if (await FollowUp().ConfigureAwait(false))
                {
                    return;
                }
                if (LeftVolume <= 0 || !GetOrderHandsAndPrice(out int volume, out double price) || volume <= 0)
                {
                    return;
                }
                int follow = Interlocked.Exchange(ref _followVolume, 0);
                if (follow > 0)
                {
                    price += FollowUpPoints * PriceTick() * (BaseSmartTradeConfig.OrderSide == OrderSide.Sell ? -1 : 1);
                }
                early = await SendSlice(Math.Min(volume, LeftVolume), price).ConfigureAwait(false);
            }
            finally
            {
                Interlocked.Exchange(ref _excuting, 0);
            }
            // applied once the step is over, so that the next slice it lets go finds the step free
            OnSliceChanged(BrokerAccount, early);
        }

        private double PriceTick()
        {
            var code = new Code_F(BaseSmartTradeConfig.Symbol);
            return VarietyManager.VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety) ? variety.PriceStep : 0;
        }

        /// <summary>
        /// Sends and records a slice; returns a report of it that came before it was recorded.
        /// </summary>
        private async Task<OrderInfo> SendSlice(int volume, double price)
        {
            var config = BaseSmartTradeConfig;
            var arg = new SendOrderArg
            {
                Symbol = config.Symbol,
                Exchange = config.Exchange,
                OrderSide = config.OrderSide,
                Offset = config.Offset,
                Price = price,
                Quantity = volume,
                OrderType = OrderType.LMT,
                OrderCommand = config.OrderCommand,
                HedgeFlag = config.HedgeFlag,
                BrokerAccount = config.BrokerAccount,
                SourceType = TradeType.Strategy
            };
            if (Interlocked.Exchange(ref _subscribed, 1) == 0)
            {
                AppService.GetService<ITradeCallerService>().OnOrderChanged += OnSliceChanged;
            }
            lock (_volumeLock)
            {
                LeftVolume -= volume;
            }
            LastOrderTime = DateTime.Now;
            var result = await AppService.GetService<ITradeCallerService>().SendOrder(arg).ConfigureAwait(false);
            if (result.IsError || string.IsNullOrEmpty(result.Data))
            {
                lock (_volumeLock)
                {
                    LeftVolume += volume;
                }
                LogHelper.Trade.LogError($"SmartTrade {ID} SendOrder error: {result.ErrorMsg}");
                return null;
            }
            var slice = new OrderInfo
            {
                OrderID = result.Data, Symbol = arg.Symbol, Exchange = arg.Exchange, OrderSide = arg.OrderSide, Offset = arg.Offset,
                Price = price, Quantity = volume, Status = OrderStatus.New, OrderTime = LastOrderTime, BrokerAccount = arg.BrokerAccount
            };
            OrderInfo early;
            lock (_volumeLock)
            {
                _slices[slice.OrderID] = slice;
                LastOrderInfo = slice;
                _earlyReports.TryRemove(slice.OrderID, out early);
            }
            return early;
        }

        private async Task<bool> FollowUp()
        {
            var last = LastOrderInfo;
            if (!IsFollowUp || last == null || string.IsNullOrEmpty(last.OrderID) || !last.IsOpen()
                || (DateTime.Now - LastOrderTime).TotalSeconds < SettedPeriod || _followedTimes >= FollowUpTimes)
            {
                return false;
            }
            _followedTimes++;
            Interlocked.Exchange(ref _followVolume, last.Quantity - last.Filled);
            await AppService.GetService<ITradeCallerService>().CancelOrder(new CancelOrderArg
            {
                OrderID = last.OrderID, Symbol = last.Symbol, Exchange = last.Exchange, BrokerAccount = BrokerAccount
            }).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Reports of this strategy's slices: fills count toward Progress, and a slice that ends
        /// cancelled or refused gives its unfilled lots back. A report of the account's symbol that
        /// comes before its slice is recorded (the send not yet returned) is kept until it is; a
        /// report of fewer lots filled than the slice's came late and is ignored.
        /// </summary>
        protected void OnSliceChanged(BrokerAccount account, OrderInfo order)
        {
            if (order == null || order.OrderID == null)
            {
                return;
            }
            lock (_volumeLock)
            {
                if (!_slices.TryGetValue(order.OrderID, out var slice))
                {
                    if (order.Symbol == BaseSmartTradeConfig.Symbol && account == BrokerAccount && Status != SmartTradeStrategyStatusType.End)
                    {
                        // reports cross processes out of order: an ended or fuller one is kept
                        _earlyReports.AddOrUpdate(order.OrderID, order, (id, kept) => !kept.IsOpen() || kept.Filled > order.Filled ? kept : order);
                    }
                    return;
                }
                if (order.Filled < slice.Filled || slice.Status == OrderStatus.AllDealed || slice.Status == OrderStatus.AllCancelled || slice.Status == OrderStatus.Rejected)
                {
                    return;
                }
                _filled += Math.Max(0, order.Filled - slice.Filled);
                slice.Filled = order.Filled;
                slice.Status = order.Status;
                if (order.Status == OrderStatus.AllCancelled || order.Status == OrderStatus.Rejected)
                {
                    LeftVolume += slice.Quantity - slice.Filled;
                }
            }
            if (_filled >= BaseSmartTradeConfig.TotalVolume)
            {
                _ = End();
            }
        }

        /// <summary>Raised when the strategy starts or resumes, and when it ends.</summary>
        protected event Action StartStrategy, EndStrategy;

        /// <summary>True while a step (<see cref="Excute"/>) is under way.</summary>
        protected bool IsExcuting => Volatile.Read(ref _excuting) == 1;

        /// <summary>
        /// Runs the strategy: SmartTradeManager's timer steps it from here on.
        /// </summary>
        public Task Start()
        {
            Status = SmartTradeStrategyStatusType.IsRunning;
            SmartTradeManager.GetInstance().AddOrUpdateSmartTrades(this);
            StartStrategy?.Invoke();
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            Status = SmartTradeStrategyStatusType.Pause;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ends the strategy and cancels its slices still working.
        /// </summary>
        public async Task End()
        {
            Status = SmartTradeStrategyStatusType.End;
            EndTime = DateTime.Now;
            EndStrategy?.Invoke();
            if (Interlocked.Exchange(ref _subscribed, 0) == 1)
            {
                AppService.GetService<ITradeCallerService>().OnOrderChanged -= OnSliceChanged;
            }
            _earlyReports.Clear();
            foreach (var slice in _slices.Values.Where(x => x.IsOpen()).ToList())
            {
                await AppService.GetService<ITradeCallerService>().CancelOrder(new CancelOrderArg
                {
                    OrderID = slice.OrderID, Symbol = slice.Symbol, Exchange = slice.Exchange, BrokerAccount = BrokerAccount
                }).ConfigureAwait(false);
            }
        }
    }
}
