/*
 * Names the events exchanged between a grid and its components. The grid passes them to components
 * through OnNotifyCustomizedEvent, and components report to the host through NotifyHostEvent.
 */
namespace Privotec.Interface.PaintGridInterface;

public enum PaintGridEventType
{
    /// <summary>
    /// Values are implicit and positional from zero, so inserting a member shifts every later
    /// value.
    /// </summary>
    IsVisibleChanged,
    PreviewMouseDown,
    PreviewMouseUp,
    MouseMove,
    ShowToolTip,
    HideToolTip,
    ColumnSort,

    ColumnDragged,

    ColumnWidthChanged,

    /// <summary>
    ///  Grid让组件从新请求数据 eg.类型组件，请求到的数据实际是板块列表的全部数据， 但是为了Grid显示高亮和操作合理性， 需要组件截取现在的block到的那块的数据
    /// </summary>
    DoRequestAgain,

    GoToQuotationPage,

    RequestGridDataSecurities,

    SetCursor,

    SelectedSecuritiesChanged,

    SetGridSelectedSecurity,

    LocateSecurity,

    GotoMultiStockPage,

    SetBelongBlock,

    SetStickyWindow,

    RequestDataCacheedComplete,

    ReplotDataComplete,

    /// <summary>
    /// Reset滚动条，排序, 选中状态，将jump page为0
    /// </summary>
    ResetUIElementState,

    OptionStrategy,

    RePlot
}
