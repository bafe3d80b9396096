/*
 * Plain property bag pairing an account with its company, counter and API identifiers.
 */
namespace Flight.Sdk
{
    public class SettingAccount
    {
        public string Account { get; set; }
        public string CompanyID { get; set; }
        public int CounterID { get; set; }
        public int ApiID { get; set; }
    }
}
