/*
 * Holds the account, password and skin parsed from the startup arguments.
 */
namespace Product.IntelligenceTrade
{
    class StartupInfo
    {
        public string Account { get; set; }

        public string Password { get; set; }

        public string Skin { get; set; }
    }
}
