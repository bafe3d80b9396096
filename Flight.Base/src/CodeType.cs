namespace Flight.Base
{
    /// <summary>
    /// Result codes of the condition service's calls (ResultInfo.Code); Succeed is ResultInfo.SuccessNo.
    /// </summary>
    public enum CodeType
    {
        Succeed = ResultInfo.SuccessNo,
    }
}
