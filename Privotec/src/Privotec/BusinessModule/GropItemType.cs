namespace Privotec.BusinessModule
{
    /// <summary>
    /// The notification centre's own groups, keyed in the same code space as the notice groups
    /// (NotificationType, NoticeType.CompanyNotice). No known value for any of them (values chosen here);
    /// each has a distinct value after those codes.
    /// </summary>
    public enum GropItemType
    {
        New = 1010,
        Wap = 1011,
        Business = 1012,
        System = 1013,
        Active = 1014,
        InDepthInterpretation = 1015,
        FreeInterpretation = 1016
    }
}
