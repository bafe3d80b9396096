namespace Flight.Base
{
    /// <summary>
    /// The codes a ResultInfo carries for the login steps: success (ResultInfo.SuccessNo) and a
    /// plain failure, the -1 the other login paths return.
    /// </summary>
    public static class ResultInfoCode
    {
        public const int SUCCESS = ResultInfo.SuccessNo;

        public const int ERO_FAIL = -1;
    }
}
