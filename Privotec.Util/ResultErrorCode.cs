namespace Privotec.Util
{
    /// <summary>
    /// 结果码 carried in results.
    /// </summary>
    public static class ResultErrorCode
    {
        public const int SUCCESS = 0;

        public const int FAILED = -1;
    }
}
