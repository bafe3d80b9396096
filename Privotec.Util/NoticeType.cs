namespace Privotec.Util
{
    /// <summary>
    /// Result codes of a notice (an operation's outcome shown to the user).
    /// </summary>
    public static class NoticeType
    {
        public const int OK = 0;
    }
}
