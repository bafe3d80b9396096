/*
 * Numeric codes carried in WM_COPYDATA dwData; CopyDataConvert maps each of them to or from
 * MsgType.
 */
namespace Flight.API
{
    public enum NormeVikProtocol
    {
        LoginResponse = 1000,

        ConnectionState = 1001,
        AppExit= 1002,
        WindowShowOrHide = 1003,
        LoadUserList = 1004,
        SencodLoadUserList = 1005
        
    }
}
