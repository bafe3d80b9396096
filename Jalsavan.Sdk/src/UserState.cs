/*
 * A user's login states: not logged in, logging in, online, offline.
 */
namespace Jalsavan.Sdk
{
    /// <summary>
    /// 用户状态
    /// </summary>
    public enum UserState
    {
        NotLoggedIn,
        LoggingIn,
        Online,
        Offline,
    }
}
