namespace Flight.Base
{
    /// <summary>
    /// Shared constant values.
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// Counter auth mode used when nothing else is set (the value Flight.Company.CounterEx uses
        /// as its SafeMode default).
        /// </summary>
        public const string 传统认证 = "CTP00102";
    }
}
