/*
 * Holds the display values for one order leg in the arbitrage order confirmation grid. Every
 * setter passes the new value and its backing field by reference to the inherited
 * OnPropertyChanged, and the confirmation control fills all eight properties once per leg before
 * adding the row.
 */
using Flight.Base;
using Jalsavan.Sdk;
using System.Windows.Media;

namespace Flight.Product
{
	class DiyArbitrageOrderConfirmVM : NotifyPropertyChanged
	{
		string _symbol;
		public string Symbol
		{
			get { return _symbol; }
			set { OnPropertyChanged(value, ref _symbol); }
		}

		string _name;
		public string Name
		{
			get { return _name; }
			set { OnPropertyChanged(value, ref _name); }
		}

		string _offSet;
		public string OffSet
		{
			get { return _offSet; }
			set { OnPropertyChanged(value, ref _offSet); }
		}

		OrderSide _orderSide;
		public OrderSide OrderSide
		{
			get { return _orderSide; }
			set { OnPropertyChanged(value, ref _orderSide); }
		}

		Brush _orderSideBrush;
		public Brush OrderSideBrush
		{
			get { return _orderSideBrush; }
			set { OnPropertyChanged(value, ref _orderSideBrush); }
		}

		/// <summary>
		/// Total lots for the leg across all parts, not the per-part quantity; the filler
		/// multiplies the two.
		/// </summary>
		int _quantity;
		public int Quantity
		{
			get { return _quantity; }
			set { OnPropertyChanged(value, ref _quantity); }
		}

		HedgeFlag _hedge;
		public HedgeFlag Hedge
		{
			get { return _hedge; }
			set { OnPropertyChanged(value, ref _hedge); }
		}

		OrderCommand _command;
		public OrderCommand Command
		{
			get { return _command; }
			set { OnPropertyChanged(value, ref _command); }
		}
	}
}
