namespace Flight.Base
{
    /// <summary>
    /// What an account's broker registration says about it.
    /// </summary>
    public static class BrokerAccountExtension
    {
        /// <summary>
        /// The counter type of the account's broker counter; default(CounterType) when the
        /// company list does not know the account.
        /// </summary>
        public static CounterType GetCounterType(this BrokerAccount account)
        {
            return CompanyCollection.GetCounter(account)?.CounterType ?? default(CounterType);
        }

        /// <summary>
        /// Whether the account is on a simulated counter (CompanyCollection.IsMoNi).
        /// </summary>
        public static bool IsMoNi(this BrokerAccount account) => CompanyCollection.IsMoNi(account);

        /// <summary>
        /// Whether the account is a stock-option account (CompanyCollection.IsStockOptionAccount).
        /// </summary>
        public static bool IsStockOptionAccount(this BrokerAccount account) => CompanyCollection.IsStockOptionAccount(account);
    }
}
