namespace Privotec.Interface
{
    /// <summary>
    /// IQuotationPage 表示该页面为行情页面
    /// </summary>
    public interface IQuotationPage
    {
        /// <summary>
        /// Marks the page as a quotation page.
        /// </summary>
        bool IsQuotationPage { get; set; }
    }
}
