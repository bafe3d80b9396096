/*
 * Numbers the kinds of message exchanged with a helper process, from 0 to 18, and gives many of
 * those numbers second names with the same value.
 */
namespace Privotec.MqApi
{
    public enum HelperMsgType
    {
        /// <summary>
        /// Casting an int outside 0 to 18 to this enum still succeeds and yields an unnamed value.
        /// </summary>
        None = 0,
        UserIDName = 1,
        IsInnerUser = 2,
        UserTock = 3,
        Trace = 4,
        BugReport = 5,
        QuoteWindowCount = 6,
        DriveSpaceTip = 7,
        StartConnectMessage = 8,
        NotificationVerify = 9,
        MessageBodyReplay = 10,
        SwitchMessageServer = 11,
        CurrentMessageServer = 12,
        MessageCheckReply = 13,
        AuthToken = 14,
        DrawlinePush = 15,
        CloseHelperProcess = 16,
        SystemInfo = 17,
        HelperMsgNotiAccountUpdate = 18,
        // The helper process's names for the kinds above (Privotec.WelnoLio, then its second copy in Privotec.WelnoLio/SecondCopy where it differs).
        HelperMsgUserInfo = UserIDName, HelperMsgInnerUser = IsInnerUser, HelperMsgUserTocken = UserTock, AddTraceID = Trace, UPLOAD_DATA_ID = Trace, HelperMsgBugReport = BugReport,
        HelperMsgDrawlineCount = QuoteWindowCount, HelperMsgSpaceTip = DriveSpaceTip, HelperMsgUpdateTcpServers = StartConnectMessage, JY_HELPER_MESSAGE_CENTER_VERIFY = NotificationVerify, Verify = NotificationVerify,
        HELPER_MESSAGE_CENTER_NOTIFICATION_RECEVIED = MessageBodyReplay, Message = MessageBodyReplay, HelperMsgSwitchServer = SwitchMessageServer, JY_HELPER_MESSAGE_CENTER_STATUS_SWITCH = CurrentMessageServer,
        ConnectMessageCenter = CurrentMessageServer, HelperMsgDrawlineCheckOnline = MessageCheckReply, HelperMsgAuthInfo = AuthToken, HelperMsgDrawlineSync = DrawlinePush, HelperMsgKillPrivotecContinue = CloseHelperProcess
    }
}
