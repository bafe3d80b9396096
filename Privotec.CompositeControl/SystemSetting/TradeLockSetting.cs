using Privotec.Sdk;

namespace Privotec.CompositeControl.SystemSetting
{
    /// <summary>
    /// The trade lock's settings as the system settings window saves them, in the user's personal
    /// settings where TradeLockManager reads them: the switch (lock_trade, "true" or "false") and
    /// the idle minutes before the trade locks (lock_trade_time).
    /// </summary>
    public static class TradeLockSetting
    {
        private const string LockTrade = "basic_set/trade_safe/lock_trade";
        private const string LockTradeTime = "basic_set/trade_safe/lock_trade_time";

        public static bool IsOn => personal_center.instance.GetValue(LockTrade) == "true";

        /// <summary>
        /// The saved idle minutes, or 5 before the user sets them, so a lock switched on is saved
        /// with its time (TradeLockManager reads none as 0).
        /// </summary>
        public static string Minutes => personal_center.instance.GetValue(LockTradeTime) ?? "5";

        /// <summary>
        /// Saves the switch, and the minutes when they are a whole number above 0 (other text
        /// keeps the saved minutes).
        /// </summary>
        public static void Save(bool isOn, string minutes)
        {
            personal_center.instance.SetValue(LockTrade, isOn ? "true" : "false");
            if (int.TryParse(minutes, out int value) && value > 0)
            {
                personal_center.instance.SetValue(LockTradeTime, value.ToString());
            }
        }
    }
}
