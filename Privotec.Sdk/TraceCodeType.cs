namespace Privotec.Sdk
{
    /// <summary>
    /// Trace codes of the block-request failure log (APMBussinessLog.BlockFaild): the texts of
    /// Privotec.MqApi's TraceCodeType, which the helper process reports its failures under.
    /// </summary>
    public static class TraceCodeType
    {
        public const string RequestDelay = "RequestDelay";
        public const string RequestEmpty = "RequestEmpty";
    }
}
