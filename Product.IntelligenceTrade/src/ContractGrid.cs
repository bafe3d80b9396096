/*
 * Builds the content of a layout window that arranges a security list, a chart group, a security
 * header, a bid/ask board, a brief board and a trade history, and keeps all but the list on one
 * shared security. A security arrives by three routes: a self-stock query when the grid loads, a
 * keyboard elf command, and the IPC LinkCode event. Each route goes through SetSecurity, which
 * sets the security on five widgets and shows or hides two of them. Keyboard choices are also
 * passed to the list widget and sent out through IPC. Dispose detaches the command and IPC
 * handlers.
 */
using Drawing.Abstraction.Interface;
using Privotec.BusinessModule;
using Privotec.Core;
using Privotec.Cbas;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI.Controls;
using Product.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privotec.Sdk.IntelligenceTrade;
using Drawing.Abstraction;
using Jalsavan.Sdk;

namespace Product.IntelligenceTrade
{
	/// <summary>
	/// ContractGrid.xaml 的交互逻辑
	/// </summary>
	public partial class ContractGrid : Grid, IDisposable
	{
		/// <summary>
		/// These fields are filled once in InitLayout and reused by every later SetSecurity call.
		/// </summary>
		Widget _widgetSecurityList;
		Widget _widgetChart;
		Widget _widgetSecurityHeader;
		Widget _widgetBidAskBoard;
		Widget _widgetSecurityBriefBoard;
		Widget _widgetTradeHistory;

		LayoutWindow _window;

		public ContractGrid(LayoutWindow window)
		{
			InitializeComponent();
			_window = window;

			// InitLayout runs before any handler is attached, because SetSecurity sets properties
			// through these fields and would throw on unset ones.
			InitLayout();
			var elf = ModuleHost.CreateWidget(WidgetKeys.FutureKeyboardElf, null) as Privotec.Interface.IKeyboardElf;
			elf.BindToWindow(window);
			ConsoleCommands.keyboard_elf_result_cast.GetCommandBinding(window).Executed += HandledKeyboardEvent;
			IntelliTradeIPC.Instance.LinkCode += SetSecurity;
			// Passing true makes the handler run even for wheel events that child widgets have
			// already marked as handled.
			_scrollViewer.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(OnMouseWheelHandle), true);
			Loaded += ContractGrid_Loaded;
		}

		private void InitLayout()
		{
			// The list widget is limited to the InContract watch-list type, and it is the one
			// widget that SetSecurity does not update.
			_widgetSecurityList = ModuleHost.CreateWidget(WidgetKeys.DiySecurityGridList, _window);
			(_widgetSecurityList as IDiySecurityGridListType).TransformWidth = double.MaxValue;
			(_widgetSecurityList as IDiySecurityGridListType).WatchListTypes = new List<Privotec.Interface.WatchListType>() { Privotec.Interface.WatchListType.InContract };
			(_widgetSecurityList as IDiySecurityGridListType).SecurityGridListType = Privotec.Interface.DiySecurityGridListType.InContract;
			(_widgetSecurityList as IDiyWidget).IsDiyWidget = false;

			_widgetChart = MakeChartGroup(_window);
			_widgetSecurityHeader = ModuleHost.CreateWidget(WidgetKeys.SecurityHeader, null);
			_widgetSecurityHeader.CastGroup = Privotec.Interface.WidgetGroups.InLayout;

			_gridSecurityHeader.AddChild(_widgetSecurityHeader);
			_widgetBidAskBoard = ModuleHost.CreateWidget(WidgetKeys.DiyBidAskBoard, null);
			_widgetSecurityBriefBoard = ModuleHost.CreateWidget(WidgetKeys.DiySecurityBriefBoard, null);
			(_widgetSecurityBriefBoard as IDiyWidget).IsDiyWidget = false;
			_gridScrollViewer.AddChild(_widgetBidAskBoard);
			_gridScrollViewer.AddChild(_widgetSecurityBriefBoard, 0, 1);
			_widgetTradeHistory = ModuleHost.CreateWidget(WidgetKeys.DiyTradeHistory, null);
			// The trade history gets a fixed width of 260.
			_widgetTradeHistory.Width = 260;

			this.AddChild(_widgetSecurityList);
			this.AddChild(_widgetChart, 2, 0);
			this.AddChild(_widgetTradeHistory, 6, 0);
		}

		/// <summary>
		/// Fills the chart group's indicator sets and its trend, candle and tick function lists
		/// from the config manager before InitView, then passes this grid to
		/// SetFloatwindowDockgrid.
		/// </summary>
		Widget MakeChartGroup(LayoutWindow window)
		{
			var group = new MainChartGroup(window);
			var trendFuncs = FuncComponentConfigManager.Instance.GetAllTrendComponents();
			var kFuncs = FuncComponentConfigManager.Instance.GetAllCandleComponents();
			var tickFuncs = FuncComponentConfigManager.Instance.GetAllTickComponents();
			group.CastGroup = WidgetGroups.InLayout;
			(group as IMainChartGroupParamter).TrendIndicator = new HashSet<string> { indictorskeys.TrendAndMaPack };
			(group as IMainChartGroupParamter).TickIndicator = new HashSet<string> { indictorskeys.TickPack };
			(group as IMainChartGroupParamter).TrendFuncList = trendFuncs;
			(group as IMainChartGroupParamter).CandleFuncList = kFuncs;
			(group as IMainChartGroupParamter).TickFuncList = tickFuncs;
			(group as IMainChartGroupPageInteractive).ChartGroupType = Flight.Base.ChartGroupBusType.InBiGuan;
			(group as IMainChartGroupPageInteractive).InitView("", true);
			(group as IMainChartGroupPageInteractive).SetFloatwindowDockgrid(this);
			return group;
		}

		private async Task SetDefaultSecurity()
		{
			var selfStocks = await NewProtocol.SelfStock.Query();
			// The null-conditional chain copes with a null query result, and the first entry whose
			// market is not futures-self is chosen.
			var firstSelected = selfStocks?.Where(f => !(f.Market.IsFuturesSelf())).ToList()?.FirstOrDefault();
			var securityDefault = firstSelected == null ? new Security("USZA", "300033") : firstSelected;
			SetSecurity(securityDefault);
		}

		public static void ShowContract()
		{
			// A new GUID in "D" format gives each window a distinct key, so every call opens a
			// separate window.
			var window = LayoutWindowManager.MakeLayoutWindow(Guid.NewGuid().ToString("D"), false);
			var content = new ContractGrid(window);
			window.Content = content;
			window.Show();
		}
		private void SetSecurity(Security security)
		{
			// A null or bad security is ignored, so the widgets keep the security they already
			// show.
			if (security.IsNullOrBad()) return;
			(_widgetChart as ISecuritySettable).security = security;
			(_widgetSecurityHeader as ISecuritySettable).security = security;
			(_widgetTradeHistory as ISecuritySettable).security = security;
			(_widgetBidAskBoard as ISecuritySettable).security = security;
			(_widgetSecurityBriefBoard as ISecuritySettable).security = security;
			// Trade history and bid/ask board are collapsed for the listed index markets and for
			// the code patterns shown; otherwise both are made visible again. For example, a
			// ShanghaiIndex security collapses them, and a later ordinary security restores them.
			if (security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.UZZI, Markets.UsaIndex, Markets.HongkongIndex, Markets.UCMI, Markets.CommodityIndex) || (security.Code).ToString().Contains("8888") || security.ToString() == "URFI883900")
			{
				_widgetTradeHistory.Visibility = Visibility.Collapsed;
				_widgetBidAskBoard.Visibility = Visibility.Collapsed;
				return;
			}
			_widgetTradeHistory.Visibility = Visibility.Visible;
			_widgetBidAskBoard.Visibility = Visibility.Visible;
		}

		void HandledKeyboardEvent(object sender, ExecutedRoutedEventArgs e)
		{
			// Parameters of any other type are ignored.
			var arg = e.Parameter as KeyboardElfResultCastArgs;
			if (arg == null) return;
			var security = arg.new_security;
			if (security.IsNullOrBad()) return;
			SetSecurity(security);
			(_widgetSecurityList as IkeyboardHandle)?.OnkeyboardHandle(sender, arg);
			// Sends the chosen security out through IPC after the local widgets have been updated.
			IntelliTradeIPC.Instance.SetCode(security);
		}

		private void OnMouseWheelHandle(object sender, MouseWheelEventArgs e)
		{
			// Wheel events raised by the viewer itself are skipped. Any other event shifts the
			// offset by -Delta, so a Delta of 120 moves the view up by 120.
			if (e.Source == this._scrollViewer) return;
			this._scrollViewer.ScrollToVerticalOffset(this._scrollViewer.VerticalOffset - e.Delta);
		}

		private void ContractGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// The task is started without being awaited, so the default security is applied
			// whenever the query finishes.
			SetDefaultSecurity();
		}

		#region IDisposable Support
		/// <summary>
		/// Set on the first Dispose so that later calls do nothing.
		/// </summary>
		private bool disposedValue = false; // 要检测冗余调用

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// Both sources outlive this grid, so their handlers are removed here and stop
					// calling into it.
					ConsoleCommands.keyboard_elf_result_cast.GetCommandBinding(_window).Executed -= HandledKeyboardEvent;
					IntelliTradeIPC.Instance.LinkCode -= SetSecurity;
				}

				disposedValue = true;
			}
		}

		// 添加此代码以正确实现可处置模式。
		public void Dispose()
		{
			// 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
