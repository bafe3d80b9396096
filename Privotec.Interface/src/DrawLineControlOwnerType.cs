namespace Privotec.Interface
{
    /// <summary>
    /// Kind of page that owns a drawing-line control.
    /// </summary>
    public enum DrawLineControlOwnerType
    {
        /// <summary>
        /// 个股界面
        /// </summary>
        IndividualStockPage,

        /// <summary>
        /// 多股界面
        /// </summary>
        MultiStockPage,

        /// <summary>
        /// DIY界面
        /// </summary>
        DIYPage,

        // Callers' names for the members above.
        MainChart = IndividualStockPage,
        UserDefine = DIYPage
    }

    /// <summary>
    /// What changed on the drawing-line control, as sent in DrawlineControlStateChartEventArgs.
    /// </summary>
    public enum DrawlineControlStateType
    {
        ButtonDisplayChanged,
        SelectedChanged,
        DrawlineVisibleChanged
    }
}
