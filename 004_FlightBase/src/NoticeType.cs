namespace Flight.Base
{
    /// <summary>
    /// Codes shared by notices and results: OK is the code of a successful result (ResultInfo),
    /// CompanyNotice the notice group of a broker company's notices, which the trading module
    /// passes to the quote side.
    /// </summary>
    public static class NoticeType
    {
        public const int OK = ResultInfo.SuccessNo;

        public const int CompanyNotice = 1000;
    }
}
