namespace Flight.Product
{
    /// <summary>
    /// The login states an account's menu row shows with its status dot (TradeLoginStatusControl's
    /// codes): logged in, or not.
    /// </summary>
    public static class LoginStatus
    {
        public const int Connected = ConnectStatus.LoginSuccess;

        public const int None = ConnectStatus.LoginFailed;

        // the multi-account status icon's names for the three states
        public const int logined = ConnectStatus.LoginSuccess, logging_1 = ConnectStatus.Connect, sessionfailed = ConnectStatus.LoginFailed;
    }
}
