/*
 * Holds one custom arbitrage position row: account, contract, side, quantities, average prices,
 * profit figures, margin and a PositionTotalVM summary, with Children for nested rows and IsSum
 * for a total row. Six figures (DropIncomeFloat, ProfitUnit, ProfitRatio, MarketValue, UseRate,
 * DropIncome) can be written quietly between BeginEdit and EndEdit, and EndEdit then raises a
 * single notification for the whole object. Every other property notifies on each set whatever the
 * flag, so only those six are batched.
 */
using Flight.Base;
using Jalsavan.Sdk;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;

namespace Flight.Product
{
	/// <summary>
	/// 自定义套利持仓行
	/// </summary>
	internal class DiyArbitragePositionVM : DiyArbitrageBaseVM
	{
		public BrokerAccount BrokerAccount { get; set; }
		/// <summary>
		/// 合约信息
		/// </summary>
		public ArbitrageContract Contract { get; set; }

		private string _name;
		/// <summary>
		/// 合约名称
		/// </summary>
		public string Name
		{
			get => _name;
			set => base.OnPropertyChanged(value, ref _name);
		}

		private string _symbol;
		/// <summary>
		/// 合约代码
		/// </summary>
		public string Symbol
		{
			get => _symbol;
			set => base.OnPropertyChanged(value, ref _symbol);
		}

		private PosSide _posSide;
		/// <summary>
		/// 买卖方向
		/// </summary>
		public PosSide PosSide
		{
			get => _posSide;
			set => base.OnPropertyChanged(value, ref _posSide);
		}

		/// <summary>
		/// 策略方向
		/// </summary>
		public OrderSide StrategyOrderSide { get; set; }

		/// <summary>
		/// The summary is a separate object with its own notifications; replacing it notifies here,
		/// while changes inside it notify on the summary itself.
		/// </summary>
		private PositionTotalVM _totalVM;
		/// <summary>
		/// 持仓统计
		/// </summary>
		public PositionTotalVM TotalVM
		{
			get => _totalVM;
			set => base.OnPropertyChanged(value, ref _totalVM);
		}

		private int _position;
		/// <summary>
		/// 总持仓
		/// </summary>
		public int Position
		{
			get => _position;
			set => base.OnPropertyChanged(value, ref _position);
		}

		private int _enable;
		/// <summary>
		/// 总可用
		/// </summary>
		public int Enable
		{
			get => _enable;
			set => base.OnPropertyChanged(value, ref _enable);
		}

		private int _todayPosition;
		/// <summary>
		/// 今持仓
		/// </summary>
		public int TodayPosition
		{
			get => _todayPosition;
			set => base.OnPropertyChanged(value, ref _todayPosition);
		}

		private int _todayEnable;
		/// <summary>
		/// 今可用
		/// </summary>
		public int TodayEnable
		{
			get => _todayEnable;
			set => base.OnPropertyChanged(value, ref _todayEnable);
		}

		private double _openAvgPrice;
		/// <summary>
		/// 开仓均价
		/// </summary>
		public double OpenAvgPrice
		{
			get => _openAvgPrice;
			set => base.OnPropertyChanged(value, ref _openAvgPrice);
		}

		private double _dropIncomeFloat;
		/// <summary>
		/// 浮动收益
		/// </summary>
		public double DropIncomeFloat
		{
			get => _dropIncomeFloat;
			// An equal value is ignored; while a batch is open the field is written directly so no
			// notification fires until EndEdit.
			set { if (_dropIncomeFloat != value) { if (!_isBatchUpdating) base.OnPropertyChanged(value, ref _dropIncomeFloat); else _dropIncomeFloat = value; }
			}
		}

		private double _profitUnit;
		/// <summary>
		/// 赢损数值
		/// </summary>
		public double ProfitUnit
		{
			get => _profitUnit;
			set
			{ if (_profitUnit != value)
				{
					if (!_isBatchUpdating)
						base.OnPropertyChanged(value, ref _profitUnit); 
					else 
						_profitUnit = value; 
				} 
			}
		}

		private string _profitRatio;
		/// <summary>
		/// 赢损比例
		/// </summary>
		public string ProfitRatio
		{
			get => _profitRatio;
			// Compared as strings, so a new string with the same text counts as unchanged.
			set { if (_profitRatio != value) { if (!_isBatchUpdating) base.OnPropertyChanged(value, ref _profitRatio); else _profitRatio = value; }
			}
		}

		private double _marketValue;
		/// <summary>
		/// 市值
		/// </summary>
		public double MarketValue
		{
			get => _marketValue;
			// Batch-aware like the other profit figures, so a tick that recomputes several values
			// can refresh the UI once.
			set { if (_marketValue != value) { if (!_isBatchUpdating) base.OnPropertyChanged(value, ref _marketValue); else _marketValue = value; }
			}
		}

		private double _margin;
		/// <summary>
		/// 占用保证金
		/// </summary>
		public double Margin
		{
			get => _margin;
			// Not batch-aware: setting Margin inside a BeginEdit/EndEdit pair still notifies at
			// once.
			set => base.OnPropertyChanged(value, ref _margin);
		}

		private string _useRate;
		/// <summary>
		/// 占用比例
		/// </summary>
		public string UseRate
		{
			get => _useRate;
			set { if (_useRate != value) { if (!_isBatchUpdating) base.OnPropertyChanged(value, ref _useRate); else _useRate = value; }
			}
		}

		private double _holdAvgPrice;
		/// <summary>
		/// 持仓均价
		/// </summary>
		public double HoldAvgPrice
		{
			get => _holdAvgPrice;
			// Like Margin, this notifies immediately even during a batch.
			set => base.OnPropertyChanged(value, ref _holdAvgPrice);
		}

        private double _dropIncome;
        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public double DropIncome
        {
            get => _dropIncome;
            set
            {
                // Same batch rule as the other profit figures: an equal value is skipped, and
                // inside a batch the field changes without notification.
                if (_dropIncome != value)
                {
                    if (!_isBatchUpdating)
                        base.OnPropertyChanged(value, ref _dropIncome);
                    else
                        _dropIncome = value;
                }
            }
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

		private bool _isSum;
		/// <summary>
		/// 自定义套利持仓合计
		/// </summary>
		public bool IsSum
		{
			get => _isSum;
			set => base.OnPropertyChanged(value, ref _isSum);
		}

		/// <summary>
		/// Null until assigned, so a row without nested rows may have no list at all.
		/// </summary>
		public List<DiyArbitragePositionVM> Children { get; set; }

		// 批量更新标记
		private bool _isBatchUpdating = false;

		// 开始批量更新
		public void BeginEdit()
		{
			// The flag is not counted, so nested calls do not stack: a second BeginEdit changes
			// nothing, and the first EndEdit closes the batch.
			_isBatchUpdating = true; // 设置标记
		}

		// 结束批量更新
		public void EndEdit()
		{
			_isBatchUpdating = false; // 设置标记
			// A null property name is the INotifyPropertyChanged convention for all properties, so
			// bindings re-read every value, not only those written during the batch.
			base.InvokePropertyChanged(null); // 检测多个字段改变，全部通知刷新UI
		}
	}
}
