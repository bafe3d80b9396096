/*
 * Event kinds for a paint grid. They cover mouse movement and cursor changes, column sorting,
 * dragging and resizing, data requests and their completion, replot completion, security selection
 * and location, page navigation, row reordering, and showing, restoring and saving column
 * settings. Values are implicit, so the order of declaration is significant.
 */
namespace Privotec.Interface
{
    public enum PaintGridEventType
    {
        MouseLeave,
        MouseMove,
        ColumnSort,
        ColumnDragged,
        ColumnWidthChanged,
        DoRequestAgain,
        GoToQuotationPage,
        RequestGridDataSecurities,
        SetCursor,
        SelectedSecuritiesChanged,
        LocateSecurity,
        GotoMultiStockPage,
        SetBelongBlock,
        SetStickyWindow,
        RequestDataCachedComplete,
        ReplotDataComplete,
        OptionStrategy,
        TimerReplotDataComplete,
        ShowColumnSetting,
        ShowCellNameExtraIcon,
        RowOrderChanged,
        RowDragging,
        ShowColumnRestore,
        EnableSmallWindowMini,
        ReplotAllGrid,
        ReplotCellNameExtraData,
        SaveColumnSetting

    }
}
