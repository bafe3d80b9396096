/*
 * Holds one custom arbitrage order row for display, covering account, identifiers, side,
 * open/close, quantities, price, hedge flag and command. Rows can form a tree through Parent and
 * Children. Nearly every property notifies on set through the shared base, so bound grids refresh
 * as the fields are filled in.
 */
using Flight.Base;
using Jalsavan.Sdk;
using System.Collections.Generic;
using System.Windows;

namespace Flight.Product
{
	/// <summary>
	/// 自定义套利委托行
	/// </summary>
	internal class DiyArbitrageOrderVM : DiyArbitrageBaseVM
	{
		/// <summary>
		/// BrokerAccount is a plain auto-property, so it raises no notification; it is meant to be
		/// set once when the row is built.
		/// </summary>
		public BrokerAccount BrokerAccount { get; set; }

		private string _strategyID;
		/// <summary>
		/// 策略ID
		/// </summary>
		public string StrategyID
		{
			get => _strategyID;
			set => base.OnPropertyChanged(value, ref _strategyID);
		}

		/// <summary>
		/// 委托编号
		/// </summary>
		public string OrderID { get; set; }

		private string _createTime;
		/// <summary>
		/// 委托时间
		/// </summary>
		public string CreateTime
		{
			get => _createTime;
			set => base.OnPropertyChanged(value, ref _createTime);
		}

		private string _name;
		/// <summary>
		/// 名称
		/// </summary>
		public string Name
		{
			get => _name;
			set => base.OnPropertyChanged(value, ref _name);
		}

		private string _symbol;
		/// <summary>
		/// 代码
		/// </summary>
		public string Symbol
		{
			get => _symbol;
			set => base.OnPropertyChanged(value, ref _symbol);
		}

		private string _statusMsg;
		/// <summary>
		/// 状态消息
		/// </summary>
		public string StatusMsg
		{
			get => _statusMsg;
			set => base.OnPropertyChanged(value, ref _statusMsg);
		}

		private OrderStatus _status;
		/// <summary>
		/// 状态
		/// </summary>
		public OrderStatus Status
		{
			get => _status;
			set => base.OnPropertyChanged(value, ref _status);
		}

		private OrderSide _orderSide;
		/// <summary>
		/// 比价方向
		/// </summary>
		public OrderSide OrderSide
		{
			get => _orderSide;
			set => base.OnPropertyChanged(value, ref _orderSide);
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

		private bool _isFollow;
		/// <summary>
		/// 是否跟价
		/// </summary>
		public bool IsFollow
		{
			get { return _isFollow; }
			set { this.OnPropertyChanged(value, ref _isFollow); }
		}

		private int _quantity;

		/// <summary>
		/// 委托数量
		/// </summary>
		public int Quantity
		{
			get { return _quantity; }
			set { OnPropertyChanged(value, ref _quantity); }
		}
		/// <summary>
		/// Quantity, CanCancel, Filled and Canceled are set independently, and nothing in this
		/// class keeps them consistent with each other, so whoever fills the row must do that.
		/// </summary>
		private int _canCancel;

		/// <summary>
		/// 可撤数量
		/// </summary>
		public int CanCancel
		{
			get { return _canCancel; }
			set { OnPropertyChanged(value, ref _canCancel); }
		}
		private int _filled;

		/// <summary>
		/// 成交数量
		/// </summary>
		public int Filled
		{
			get { return _filled; }
			set { OnPropertyChanged(value, ref _filled); }
		}
		private int _canceled;

		/// <summary>
		/// 已撤数量
		/// </summary>
		public int Canceled
		{
			get { return _canceled; }
			set { OnPropertyChanged(value, ref _canceled); }
		}

		/// <summary>
		/// Starts as NaN rather than 0, so a price that was never assigned can be told apart from a
		/// real zero price.
		/// </summary>
		private double _price = double.NaN;

		public double Price { get => _price; set => base.OnPropertyChanged(value, ref _price); }

		private HedgeFlag _hedge;

		public HedgeFlag Hedge { get => _hedge; set => base.OnPropertyChanged(value, ref _hedge); }

		/// <summary>
		/// 指令
		/// </summary>
		private OrderCommand _command;
		public OrderCommand Command
		{
			get { return _command; }
			set { OnPropertyChanged(value, ref _command); }
		}

		/// <summary>
		/// Nullable, so a top-level order has no parent; child rows point back up to the order they
		/// belong to.
		/// </summary>
		public DiyArbitrageOrderVM? Parent { get; set; }

		/// <summary>
		/// Not initialized here, so it stays null until a list is assigned, and callers must check
		/// for null before adding to it or looping over it.
		/// </summary>
		public List<DiyArbitrageOrderVM> Children { get; set; }
	}
}
