namespace Privotec.Sdk
{
    /// <summary>
    /// The server's notification type codes: the "type" field of a GMS push's protocol, and the
    /// group a notice is kept and set under. The warn trigger's is the type of the sample alert
    /// push on Privotec's OtherTestPage (12); no known value for the others (values chosen here), each has a
    /// distinct value after the group codes already held (NoticeType.CompanyNotice = 1000).
    /// </summary>
    public enum NotificationType
    {
        NotificationOnAuthUpdate = 1001,
        NotificationIdOnWarnTrigger = 12,
        NotificationIdOnFeedBack = 1003,
        NotifyOnCommunityReply = 1004,
        FuturePush = 1005,
        Political = 1006,
        SystemNews = 1007,
        BettingActivity = 1008,
        PrivotecDonationAlert = 1009
    }
}
