/*
 * Event-argument types a paint grid raises, and the parameter objects passed to its components.
 * Every event-argument class derives from DataGridBaseEventArgs, so the single
 * GridNotifyEventHandler signature can carry a cursor change, a column drag, a sort request, a
 * selection, a tooltip, a trade pick or a page switch. The parameter classes form a separate
 * hierarchy rooted at GridComponentBaseParams, whose IsDiyWidget flag every component parameter
 * inherits.
 */
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface
{
    public abstract class DataGridBaseEventArgs : EventArgs
    {
        /// <summary>
        /// Starts false. The args object is a class instance, so a flag set by one handler is
        /// visible to the raiser and to any handler called after it.
        /// </summary>
        public bool IsDone { get; set; }
    }
    public class GridCursorArgs : DataGridBaseEventArgs
	{
		public System.Windows.Input.Cursor Cursor { get; set; }
		public GridCursorArgs(System.Windows.Input.Cursor cursor)
		{
			this.Cursor = cursor;
		}
	}
	public class ColumnArgs : DataGridBaseEventArgs
	{
		public int Offset { get; set; }
		public int ColumnIndex { get; set; }
        public int ColumnWidth { get; set; }
        /// <summary>
        /// Settable only inside the class, so the field tied to a ColumnArgs is fixed once the
        /// constructor runs. Offset, ColumnWidth and DragFinished start at 0, 0 and false until
        /// set.
        /// </summary>
        public Field Field { get; private set; }
        public bool DragFinished { get; set; }
        public ColumnArgs(Field field, int index)
		{
			this.Field = field;
			this.ColumnIndex = index;
		}
	}
	public class SelectedSecuritiesArgs : DataGridBaseEventArgs
	{
		public List<Security> SelectedSecurities { get; set; }
		public int SelectedBeginIndex { get; set; }
		public SelectedSecuritiesArgs(List<Security> securities, int beginIndex)
		{
			this.SelectedSecurities = securities;
			this.SelectedBeginIndex = beginIndex;
		}
	}
	public class SecurityToolTipArgs : DataGridBaseEventArgs
	{
		public Security? Security { get; set; }
		public string? SecurityName { get; set; }
		public System.Windows.Rect TargetRect { get; set; }
		public SecurityToolTipArgs(Security? security)
		{
			this.Security = security;
		}
	}
	public class QuotationPageSecurityArgs : DataGridBaseEventArgs
	{
		public Security? SelectedSecurity { get; set; }
		public QuotationPageSecurityArgs(Security? security)
		{
			this.SelectedSecurity = security;
		}
	}
	public class ColumnSortArgs : DataGridBaseEventArgs
	{
		public Field SortField { get; set; }
		public bool IsChangeSortOrderType { get; set; }
		public bool IsResetOrderBegin { get; set; }
		/// <summary>
		/// Both flags default to true, so new ColumnSortArgs(field) asks for a sort-order change
		/// and a reset of the sort start unless the caller passes false.
		/// </summary>
		public ColumnSortArgs(Field sortField, bool isChangeSortOrderType = true, bool isResetOrderBegin = true)
		{
			SortField = sortField;
			this.IsChangeSortOrderType = isChangeSortOrderType;
            IsResetOrderBegin = isResetOrderBegin;
		}
	}
	public class LocateSecurityArgs : DataGridBaseEventArgs
	{
		public KeyboardElfResultCastArgs? CastArgs { get; set; }
		public LocateSecurityArgs(KeyboardElfResultCastArgs? castArgs)
		{
			CastArgs = castArgs;
		}
	}
	public class MultiStockPageArgs : DataGridBaseEventArgs
	{
		public int Number { get; set; }
		public MultiStockPageArgs(int number)
		{
			Number = number;
		}
	}
	public class RequestSecuritiesArgs : DataGridBaseEventArgs
	{
		/// <summary>
		/// Starts as Security.BadSecurity rather than null, so readers can compare against that
		/// value instead of checking for null.
		/// </summary>
		public Security SelectedSecurity { get; set; } = Security.BadSecurity;
    }
	public class HoverBlodTextTextArgs : DataGridBaseEventArgs
	{
		public System.Windows.Controls.TextBlock BoldTextBlock { get; set; }
		public IPaintGridCellModel CellModel { get; set; }
		public HoverBlodTextTextArgs(System.Windows.Controls.TextBlock textBlock,IPaintGridCellModel cellModel)
		{
			this.BoldTextBlock = textBlock;
			CellModel= cellModel;
		}
	}
	public class TradeSecuritySelectedArgs : DataGridBaseEventArgs
	{
		public Security? Security { get; set; }
		public bool IsBuy { get; set; }
		public bool IsCall { get; set; }
		public IPaintGridCellModel? CellModel { get; set; }
		public TradeSecuritySelectedArgs(Security security, bool isBuy,bool isCall, IPaintGridCellModel? cellModel)
		{
			this.Security = security;
			this.IsBuy = isBuy;
			this.IsCall = isCall;
			CellModel = cellModel;
		}
		/// <summary>
		/// Leaves IsBuy and IsCall false. The parameterless constructor below also leaves Security
		/// and CellModel null.
		/// </summary>
		public TradeSecuritySelectedArgs(Security? security,  IPaintGridCellModel? cellModel)
		{
			this.Security = security;
			CellModel = cellModel;
		}
		public TradeSecuritySelectedArgs()
		{
		}
	}
	public class FieldAssociatedComponentParam : GridComponentBaseParams
	{
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public List<Field> SupportFieldList { get; set; } 
    }
	public class GoToQuatationPageParam : GridComponentBaseParams
    {
		/// <summary>
		/// Defaults to true. The other flags start false, and CurrentSelfStockShowType starts at
		/// its enum's zero value.
		/// </summary>
		public bool IsReplaceList { get; set; } = true;
		public bool IsFuturesSmallWindow { get; set; }
		public bool IsInQuotationPage {  get; set; }
		public bool IsFuturesMutiplesPage {  get; set; }
		public WatchListType CurrentSelfStockShowType {  get; set; }
	}
	public class GridComponentBaseParams
	{
		public bool IsDiyWidget { get; set; }
	}
}
