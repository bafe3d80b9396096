namespace Jalsavan.Sdk
{
    /// <summary>
    /// 计算状态
    /// </summary>
    public enum CalculateStatus
    {
        /// <summary>
        /// Result of a calculation; Calculating means no result yet.
        /// </summary>
        Success,
        Failed,
        Calculating,
        // the names the analysis callers use
        CalcOver = Success, GetFail = Failed, CalculatingFailed = Failed, CALCULATE_FAIL = Failed, CALCULATE_ING = Calculating,
    }
}
