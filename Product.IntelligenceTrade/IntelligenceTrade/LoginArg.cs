namespace Privotec.Sdk.IntelligenceTrade
{
    /// <summary>
    /// The host's request to log a broker account in (IntelliTradeIPC.LoginAccount).
    /// </summary>
    public class LoginArg
    {
        /// <summary>The host's request id, sent back with the answer.</summary>
        public string Id { get; set; }
        public string AccountId { get; set; }
        public string CompanyId { get; set; }
        public int CounterId { get; set; }
        public string Password { get; set; }
        public string Pin { get; set; }
    }
}
