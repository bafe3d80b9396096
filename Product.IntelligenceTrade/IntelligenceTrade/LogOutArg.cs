namespace Privotec.Sdk.IntelligenceTrade
{
    /// <summary>
    /// The host's request to log a broker account out or to delete it
    /// (IntelliTradeIPC.LogoutAccount, DeleteAccount).
    /// </summary>
    public class LogOutArg
    {
        /// <summary>The host's request id, sent back with the answer.</summary>
        public string Id { get; set; }
        public string AccountId { get; set; }
        public string CompanyId { get; set; }
        public int CounterId { get; set; }
    }
}
