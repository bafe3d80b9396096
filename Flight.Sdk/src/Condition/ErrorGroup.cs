namespace Flight.Sdk.Condition
{
    /// <summary>
    /// Result codes ConditionHelper answers with: Success is 0, so ResultInfo.IsError is false only for it.
    /// </summary>
    public enum ErrorGroup
    {
        Success = 0,
        Waring = 1,
    }
}
