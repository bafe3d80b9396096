/*
 * Shows a read-only summary of one arbitrage strategy before it is placed. InitData copies the
 * strategy's contract, side, offset, order type, spread, parts and risk flag into text blocks,
 * then adds one DiyArbitrageOrderConfirmVM row per order leg. InitData contains no await, so it
 * finishes synchronously inside the constructor and the grid receives a filled collection.
 */
using Flight.Base;
using Flight.BusinessModule;
using Privotec.UI;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;

namespace Flight.Product
{
	/// <summary>
	/// OrderConfirmControl.xaml 的交互逻辑
	/// </summary>
	public partial class OrderConfirmControl : UserControl
	{
		DiyArbiStrategy _strategy;
		ObservableCollection<DiyArbitrageOrderConfirmVM> _vms = new ObservableCollection<DiyArbitrageOrderConfirmVM>();

		public OrderConfirmControl(DiyArbiStrategy strategy)
		{
			_strategy = strategy;
			InitializeComponent();
			InitData();
			_dataGrid.ItemsSource = _vms;
		}

		async Task InitData()
		{
			_txtName.Text = _strategy.Contract.Name;
			var parseInfo = new DiyArbitrageParseInfo(_strategy.Contract.Detail);
			_txtDetail.Text = parseInfo.GetInfixShowTip();
			_txtBuySell.Text = _strategy.OrderSide.GetEnumDescription();
			_txtOffset.Text = _strategy.Offset.GetEnumDescription();
			// The order type shown depends on the trade strategy: AllOrders uses AllOrderType, any
			// other uses InitiativeOrderType.
			_txtOrderType.Text = _strategy.Contract.TradeStrategy == ArbitrageTradeStrategy.AllOrders ? _strategy.Contract.AllOrderType.GetEnumDescription() : _strategy.Contract.InitiativeOrderType.GetEnumDescription();
			_txtPriceDiff.Text = _strategy.PriceDiff.ToString();
			_txtParts.Text = _strategy.Parts.ToString();
			_txtStrategy.Text = _strategy.Contract.TradeStrategy.GetEnumDescription();
            _txtAttach.Text = _strategy.IsRiskAttach ? "是" : "否";

			foreach (var item in _strategy.OrderList)
			{
				var vm = new DiyArbitrageOrderConfirmVM();
				vm.Symbol = item.OrderCode.InstrumentId;
				vm.Name = item.OrderCode.GetChineseName();
				vm.OrderSide = item.OrderSide;
				vm.OrderSideBrush = item.OrderSide == OrderSide.Buy ? Theme.Brushes[BrushKeys.DataRise] : Theme.Brushes[BrushKeys.DataFall];
				vm.OffSet = item.Offset.GetEnumDescription();
				// Leg quantity is per part; 2 lots per part with 3 parts shows 6.
				vm.Quantity = item.Quantity * _strategy.Parts;
				vm.Command = item.OrderCommand;
				vm.Hedge = item.HedgeFlag;
				_vms.Add(vm);
			}
		}
	}
}
