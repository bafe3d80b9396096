namespace Flight.Sdk.Condition
{
    /// <summary>
    /// The gateway's condition_status codes CondiRequest compares (Product.Data's copy of the check writes 0 and 10).
    /// </summary>
    public static class EnumConditionOrderStatus
    {
        public const int INIT = 0;
        public const int CONDITION_TRIGGERING_FAILED = 10;
    }
}
