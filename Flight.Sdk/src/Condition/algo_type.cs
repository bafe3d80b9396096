namespace Flight.Sdk.Condition
{
    /// <summary>
    /// The gateway's instrument types (NewConditionConverter reads InstrumentType_Future as 1, InstrumentType_Option as 2).
    /// </summary>
    public static class algo_type
    {
        public const uint CON_FUTURE = 1;
        public const uint CON_STOCK = 2;
    }
}
