namespace Privotec.Interface
{
    /// <summary>
    /// IMultiStockPage 表示该页面为多股对齐页面
    /// </summary>
    public interface IMultiStockPage
    {
        /// <summary>
        /// Marks the page as a multi-stock aligned page.
        /// </summary>
        bool IsMultiStockPage { get; set; }
    }
}
