namespace Privotec.Util
{
    /// <summary>
    /// Result codes of a notice (an operation's outcome shown to the user), and the notice group of
    /// a broker company's notices, which the trading module passes to the quote side.
    /// </summary>
    public static class NoticeType
    {
        public const int OK = 0;

        public const int CompanyNotice = 1000;
    }
}
