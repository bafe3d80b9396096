/*
 * Holds one custom arbitrage strategy row for display: account, contract, ID, name, run status and
 * message, creation time, open/close, side, execution strategy text, price difference, fill and
 * part counts, hedge flag and command. Children lets a strategy row hold nested strategy rows, and
 * OrderInfoList carries the related orders. Most values notify on set through the shared base,
 * while the account, contract, IsInitiative, Children and OrderInfoList are plain properties that
 * notify nothing.
 */
using Flight.Base;
using Flight.BusinessModule;
using Jalsavan.Sdk;
using System.Collections.Generic;

namespace Flight.Product
{
    /// <summary>
    /// 自定义套利策略
    /// </summary>
    internal class DiyArbitrageStrategyVM : DiyArbitrageBaseVM
    {
        /// <summary>
        /// Account and contract are plain auto-properties; replacing them after binding does not
        /// refresh the view.
        /// </summary>
        public BrokerAccount BrokerAccount { get; set; }
        public ArbitrageContract Contract { get; set; }

        private string _id;
        /// <summary>
        /// 策略ID
        /// </summary>
        public string ID
        {
            get => _id;
            set => base.OnPropertyChanged(value, ref _id);
        }

        /// <summary>
        /// IsInitiative is a plain flag with no notification, so it should be set before the row is
        /// shown.
        /// </summary>
        public bool IsInitiative { get; set;}

        private string _name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get => _name;
            set => base.OnPropertyChanged(value, ref _name);
        }

        private SmartTradeStrategyStatusType _strategyStatus;
        /// <summary>
        /// 状态
        /// </summary>
        public SmartTradeStrategyStatusType StrategyStatus
        {
            get => _strategyStatus;
            set => base.OnPropertyChanged(value, ref _strategyStatus);
        }

        private string _strategyStatusMsg;
        /// <summary>
        /// 状态消息
        /// </summary>
        public string StrategyStatusMsg
        {
            get => _strategyStatusMsg;
            set => base.OnPropertyChanged(value, ref _strategyStatusMsg);
        }

        private string _createTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime
        {
            get => _createTime;
            set => base.OnPropertyChanged(value, ref _createTime);
        }

        private string _offSet;
        /// <summary>
        /// 开平
        /// </summary>
        public string OffSet
        {
            get => _offSet;
            set => base.OnPropertyChanged(value, ref _offSet);
        }

        private OrderSide _orderSide;
        /// <summary>
        /// 买卖方向
        /// </summary>
        public OrderSide OrderSide
        {
            get => _orderSide;
            set => base.OnPropertyChanged(value, ref _orderSide);
        }

        private string _strategy;
        /// <summary>
        /// 执行策略
        /// </summary>
        public string Strategy
        {
            get => _strategy;
            set => base.OnPropertyChanged(value, ref _strategy);
        }

        /// <summary>
        /// Kept as a double here, whereas PositionTotalVM keeps its price difference as display
        /// text.
        /// </summary>
        private double _priceDiff;

        public double PriceDiff
        {
            get => _priceDiff;
            set => base.OnPropertyChanged(value, ref _priceDiff);
        }

        private int _filled;
        /// <summary>
        /// 成交数量
        /// </summary>
        public int Filled
        {
            get => _filled;
            set => base.OnPropertyChanged(value, ref _filled);
        }

        /// <summary>
        /// Parts, TotalQuantity and TakeParts are stored independently; this class does not derive
        /// one from another.
        /// </summary>
        private int _parts;
        /// <summary>
        /// 设置份数
        /// </summary>
        public int Parts
        {
            get => _parts;
            set => base.OnPropertyChanged(value, ref _parts);
        }

        private int _totalQuantity;
        //总仓位
        public int TotalQuantity
        {
            get => _totalQuantity;
            set => base.OnPropertyChanged(value, ref _totalQuantity);
        }

        /// <summary>
        /// Typed as a bool, so it holds a yes/no state rather than a count of parts.
        /// </summary>
        private bool _takeParts;
        //完成份数
        public bool TakeParts
        {
            get => _takeParts;
            set => base.OnPropertyChanged(value, ref _takeParts);
        }

        private HedgeFlag _hedge;
        /// <summary>
        /// 投机、套保
        /// </summary>
        public HedgeFlag Hedge
        {
            get => _hedge;
            set => base.OnPropertyChanged(value, ref _hedge);
        }

        private OrderCommand _command;
        /// <summary>
        /// Notifies on set like the other row fields, so a bound command refreshes when it is
        /// replaced.
        /// </summary>
        public OrderCommand Command
        {
            get { return _command; }
            set { OnPropertyChanged(value, ref _command); }
        }

        /// <summary>
        /// Null until assigned, like the order and position rows' Children.
        /// </summary>
        public List<DiyArbitrageStrategyVM> Children { get; set; }

        /// <summary>
        /// A plain list with no notification; adding or removing items does not raise any change
        /// event.
        /// </summary>
        public List<OrderInfo> OrderInfoList { get; set; }
    }
}
