namespace Flight.Product
{
    /// <summary>
    /// The login status codes under the names the account menus and the multi-account board spell
    /// (<see cref="ConnectStatus"/>'s values: 0 not logged in, 1 logging in, 2 logged in).
    /// </summary>
    public class LoginStatus : ConnectStatus
    {
        public const int None = LoginFailed, sessionfailed = LoginFailed, logging_1 = Connect, Connected = LoginSuccess, logined = LoginSuccess;
    }
}
