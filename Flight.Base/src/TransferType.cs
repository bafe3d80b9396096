namespace Flight.Base
{
    /// <summary>
    /// 银期转账类型. The counters name the same kinds differently; each name is joined to one value.
    /// </summary>
    public enum TransferType
    {
        None = 0, UnKnown = 0, Unknown = 0,
        BankToFuture = 1, In = 1, BankToBroker = 1, Bank2Stock = 1,
        FutureToBank = 2, Out = 2, BrokerToBank = 2, Stock2Bank = 2,
        QueryBankBalance = 3, Query = 3, BankBalance = 3,
        Fee = 4,
        Other = 5,
    }
}
