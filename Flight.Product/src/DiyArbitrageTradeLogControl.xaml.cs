/*
 * Keeps a newest-first trade log for the DIY arbitrage strategies and filters it by the selected
 * broker account and contract. The constructor subscribes to order changes, strategy start and
 * strategy finish events. Each handler hops to the UI dispatcher, builds a TradeLogVM through
 * GetLogVM and inserts it at the top of the shared list. GetLogVM also records every contract it
 * sees, and that list feeds the filter menu. Changing the account or the filter recomputes
 * LogVisibility on every entry rather than removing any, and Dispose detaches the same four
 * handlers.
 */
using Flight.Base;
using Flight.BusinessModule;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Flight.Product
{
	/// <summary>
	/// DiyArbitrageTradeLogControl.xaml 的交互逻辑
	/// </summary>
	public partial class DiyArbitrageTradeLogControl : UserControl, IDisposable
	{
		public DiyArbitrageTradeLogControl()
		{
			InitializeComponent();
			// The log list is static, so every instance of this control binds the same entries and
			// sees what other instances added.
			_itemsLogs.ItemsSource = _logVMs;
			DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged += Instance_ArbitrageOrderDataChanged;

			DiyArbiStrategyManager.Instance.StrategyStarted += Instance_StrategyStarted;
			DiyArbiStrategyManager.Instance.StrategyFinished += Instance_StrategyFinished;

			Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.DiyArbitrageCodeChanged += DiyArbitrageContractManager_DiyArbitrageCodeChanged;
		}

		#region Data

		public BrokerAccount SelectedAccount { get; private set; }

		/// <summary>
		/// Shared by all instances; entries are only ever inserted at index 0, so the newest one
		/// sits first.
		/// </summary>
		static ObservableCollection<TradeLogVM> _logVMs = new ObservableCollection<TradeLogVM>();

		/// <summary>
		/// Contracts that have appeared in any log entry, in first-seen order; it drives the filter
		/// menu and is patched when a contract's code changes.
		/// </summary>
		static List<ArbitrageContract> _contractList = new List<ArbitrageContract>();

		/// <summary>
		/// Null means no contract filter, so every contract of the selected account is shown.
		/// </summary>
		ArbitrageContract _currentSelectedContract;

		public void ChangeAccount(BrokerAccount account)
		{
			// Existing entries stay in the list; only their visibility is recomputed against the
			// new account.
			SelectedAccount = account;
			UpdateData();
		}

		void UpdateData()
		{
			foreach (var vm in _logVMs)
			{
				vm.LogVisibility = GetLogVisibility(vm);
			}
		}

		#endregion

		#region Data Event

		void Instance_ArbitrageOrderDataChanged(BrokerAccount account, string strategyID, OrderInfo info)
		{
			// The insert runs through the dispatcher because _logVMs is bound as ItemsSource and
			// must be changed on the UI thread.
			Dispatcher.InvokeAsync(() =>
			{
				AddOrderLogVM(account, strategyID, info);
			});
		}

		private void Instance_StrategyStarted(DiyArbiStrategy strategy)
		{
			Dispatcher.InvokeAsync(() =>
			{
				string title = "套利开始-" + strategy.Contract.Name;
				// The condition text is <= for Buy and >= otherwise; a Buy with PriceDiff 5 shows
				// <=5.
				string operaion = strategy.OrderSide == Base.OrderSide.Buy ? $"<={strategy.PriceDiff}" : $">={strategy.PriceDiff}";
				string detailStr = $"{strategy.Contract.Name},{strategy.Parts}份,{strategy.OrderSide.GetEnumDescription()},{strategy.Offset.GetEnumDescription()},{operaion},{strategy.ID}";

				var vm = GetLogVM(strategy, title, detailStr);
				_logVMs.Insert(0, vm);
			});
		}

		void Instance_StrategyError(DiyArbiStrategy strategy, string errorMsg)
		{
			Dispatcher.InvokeAsync(() =>
			{
				string title = "套利失败-" + strategy.Contract.Name;
				string errorMsgStr = "错误内容：" + errorMsg + "," + strategy.ID;

				var vm = GetLogVM(strategy, title, errorMsgStr);
				_logVMs.Insert(0, vm);
			});
		}

		void Instance_StrategySuccessed(DiyArbiStrategy strategy)
		{
			Dispatcher.InvokeAsync(() =>
			{
				string title = "套利完成-" + strategy.Contract.Name;
				// This is NaN when the filled prices cannot be turned into a numeric spread, and
				// it is then printed as is.
				double filledPriceDiff = CalculateFilledPriceDiff(strategy);
				string filledPriceStr = $"成交价差={filledPriceDiff}";
				string detail = $"{strategy.Contract.Name},{strategy.Parts}份,{strategy.OrderSide.GetEnumDescription()},{strategy.Offset.GetEnumDescription()},{filledPriceStr},{strategy.ID}";

				var vm = GetLogVM(strategy, title, detail);
				_logVMs.Insert(0, vm);
			});
		}

		private void Instance_StrategyFinished(DiyArbiStrategy strategy, StrategyFinishedType finishedType, string errorMsg)
		{
			Dispatcher.InvokeAsync(() =>
			{
				// The Error and Finished handlers queue their own dispatcher call, so their
				// entries land after this operation ends, while the manual cases insert at once;
				// any other finish type logs nothing.
				switch (finishedType)
				{
					case StrategyFinishedType.Error:
						Instance_StrategyError(strategy, errorMsg);
						break;
					case StrategyFinishedType.Finished:
						Instance_StrategySuccessed(strategy);
						break;
					case StrategyFinishedType.Manual:
						{
							string title = "套利结束-" + strategy.Contract.Name;
							string msg = "套利策略被手动结束";
							AddSimpleLogVM(strategy, title, msg);
							break;
						}
					case StrategyFinishedType.ManualRemove:
						{
							string title = "套利结束-" + strategy.Contract.Name;
							string msg = "套利策略被手动结束，并删除";
							AddSimpleLogVM(strategy, title, msg);
							break;
						}
					default:
						break;
				}
			});
		}

		private async void DiyArbitrageContractManager_DiyArbitrageCodeChanged(Security oldSecurity, Security newSecurity)
		{
			try
			{
				// Contracts are matched by code string; if no contract with the old code has been
				// logged, nothing is changed.
				var oldContract = _contractList.Find(r => r.Code == oldSecurity.Code.ToString());

				if (oldContract != null)
				{
					int index = _contractList.IndexOf(oldContract);
					// Inserting the replacement at the old index shifts the old contract one place
					// down, so the later Remove leaves the new contract in that position and the
					// menu order unchanged.
					var newContract = await Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.GetDiyArbitrageContract(newSecurity);
					_contractList.Insert(index, newContract);
					_contractList.Remove(oldContract);

					// Strategies in log entries are repointed to the new contract so that the
					// reference comparisons in GetLogVisibility and the filter menu still match.
					foreach (var vm in _logVMs)
					{
						if (vm.Strategy.Contract.Code == oldSecurity.Code.ToString())
						{
							vm.Strategy.Contract = newContract;
						}
					}

					// Keeps an active filter on the same contract under its new code.
					if (_currentSelectedContract == oldContract)
					{
						_currentSelectedContract = newContract;
					}
				}
			}
			catch (Exception ex)
			{
				// Failures, including one from the awaited contract lookup, are logged instead of
				// escaping the async void handler.
				Privotec.Util.APMLogger.AddTradeExceptionAndLocal(ex, "DiyArbitrageTradeLogControl.DiyArbitrageContractManager_DiyArbitrageCodeChanged", "");
			}
		}


		#endregion

		#region AddData

		void AddOrderLogVM(BrokerAccount account, string strategyID, OrderInfo info)
		{
			// Orders whose strategy is not found for this account are dropped without a log entry.
			var strategy = DiyArbiStrategyManager.Instance.GetStrategy(account, strategyID);
			if (strategy == null)
			{
				return;
			}

			string title = "委托" + info.Status.GetEnumDescription() + "-" + strategy.Contract.Name;
			int quantity = info.Quantity;
			// For fills the filled count replaces the order size; an order of 5 lots with 3 filled
			// logs 3.
			if (info.Status == OrderStatus.PartialDealed || info.Status == OrderStatus.AllDealed)
			{
				quantity = info.Filled;
			}

			string detailStr = $"{info.Symbol},{quantity}手,{info.OrderSide.GetEnumDescription()},{info.Offset.GetEnumDescription()},{info.Price},{strategy.ID}";
			var logVM = GetLogVM(strategy, title, detailStr);
			_logVMs.Insert(0, logVM);
		}

		void AddSimpleLogVM(DiyArbiStrategy strategy, string title, string detail)
		{
			var logVM = GetLogVM(strategy, title, detail);
			_logVMs.Insert(0, logVM);
		}

		TradeLogVM GetLogVM(DiyArbiStrategy strategy, string title, string detail)
		{
			// Contains uses the contract's equality, so a contract already listed is not added
			// twice.
			if (!_contractList.Contains(strategy.Contract))
			{
				_contractList.Add(strategy.Contract);
			}

			// Visibility follows the same rule as GetLogVisibility: hidden when the strategy's
			// account is not SelectedAccount, or when a contract filter is set and differs from
			// the strategy's contract.
			var vm = new TradeLogVM
			{
				Strategy = strategy,
				Title = title,
				Time = Privotec.Util.DateTimeService.ServerTime.ToString("HH:mm:ss"),
				Detail = detail,
				LogVisibility = strategy.BrokerAccount == SelectedAccount && (_currentSelectedContract == null || strategy.Contract == _currentSelectedContract) ? Visibility.Visible : Visibility.Collapsed
			};
			return vm;
		}

		/// <summary>
		/// Rebuilds the contract's price formula from its Detail, feeds in each filled leg's
		/// average price, evaluates the resulting infix expression with DataTable.Compute and
		/// rounds to the contract code's decimal count; a value of 12.3456 with 2 decimals gives
		/// 12.35. Returns NaN when no expression is produced or the result does not parse as a
		/// double.
		/// </summary>
		double CalculateFilledPriceDiff(DiyArbiStrategy strategy)
		{
			double priceDiff = double.NaN;

			var parseInfo = new Jalsavan.Sdk.DiyArbitrage.DiyArbitrageParseInfo(strategy.Contract.Detail);
			var orderedList = strategy.GetOrderedList();
			foreach (var item in orderedList)
			{
				var security = Jalsavan.Sdk.QuerySupport.ConvertSymbolToSecurity(item.OrderCode.InstrumentId);
				parseInfo.AddSecurityPrice(security, item.FilledAvgPrice);
			}

			if (parseInfo.TryGetPriceInfixExp(out string info))
			{
				System.Data.DataTable dt = new System.Data.DataTable();
				if (double.TryParse(dt.Compute(info, "")?.ToString(), out double value))
				{
					var security = Jalsavan.Sdk.DiyArbitrage.DiyArbitrageHelper.GetSecurity(strategy.Contract.Code);
					priceDiff = Math.Round(value, (int)Jalsavan.Sdk.CodeDecimalHelper.GetCodeDecimal(security));
				}
			}

			return priceDiff;
		}

		#endregion

		#region FilterChoose

		private void _iconFilter_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The menu is rebuilt on every press, so it lists the contracts logged so far with a
			// check on the current filter.
			ContextMenu menu = new ContextMenu();

			// The all-contracts item has no Tag, and MenuItem_Click reads a missing Tag as
			// clearing the filter.
			var itemAll = new MenuItem();
			itemAll.Header = "全部合约";
			itemAll.Click += MenuItem_Click;
			menu.Items.Add(itemAll);
			if (_currentSelectedContract == null)
			{
				itemAll.IsChecked = true;
			}

			foreach (var contract in _contractList)
			{
				MenuItem item = new MenuItem();
				item.Header = contract.Name;
				item.Tag = contract;
				menu.Items.Add(item);
				item.Click += MenuItem_Click;

				if (_currentSelectedContract == contract)
				{
					item.IsChecked = true;
				}
			}

			menu.PlacementTarget = _iconFilter;
			menu.Placement = PlacementMode.Bottom;
			menu.IsOpen = true;

			Privotec.Cbas.CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.Enter, null, "交易日志", "筛选");
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is MenuItem item))
			{
				return;
			}

			// Clicking the item that is already checked does nothing, so no pass over the entries
			// is made.
			if (item.IsChecked)
			{
				return;
			}
			if (item.Tag is ArbitrageContract contract)
			{
				_currentSelectedContract = contract;
			}
			else
			{
				_currentSelectedContract = null;
			}

			foreach (var vm in _logVMs)
			{
				vm.LogVisibility = GetLogVisibility(vm);
			}
		}

		Visibility GetLogVisibility(TradeLogVM vm)
		{
			var logVisibility = Visibility.Visible;
			// The account is checked first; an entry from another account stays hidden whatever
			// the contract filter.
			if (vm.Strategy.BrokerAccount != SelectedAccount)
			{
				logVisibility = Visibility.Collapsed;
			}
			else
			{
				if (_currentSelectedContract != null && vm.Strategy.Contract != _currentSelectedContract)
				{
					logVisibility = Visibility.Collapsed;
				}
			}
			return logVisibility;
		}

		#endregion



		/// <summary>
		/// Detaches the handlers added in the constructor; the static and singleton event sources
		/// would otherwise keep this control reachable.
		/// </summary>
		public void Dispose()
		{
			DiyArbiOrderManager.Instance.ArbitrageOrderDataChanged -= Instance_ArbitrageOrderDataChanged;

			DiyArbiStrategyManager.Instance.StrategyStarted -= Instance_StrategyStarted;
			DiyArbiStrategyManager.Instance.StrategyFinished -= Instance_StrategyFinished;

			Jalsavan.Sdk.DiyArbitrage.DiyArbitrageContractManager.DiyArbitrageCodeChanged -= DiyArbitrageContractManager_DiyArbitrageCodeChanged;
		}
	}
}
