using ProtoBuf;

namespace Privotec.Interface
{
    /// <summary>
    /// 云端预警类型
    /// </summary>
    [ProtoContract]
    public enum CloudWarnType
    {
        /// <summary>
        /// 异动预警
        /// </summary>
        [ProtoEnum(Name = "AbnormalWarn")]
        AbnormalWarn = 0,
        /// <summary>
        /// 指标预警
        /// </summary>
        [ProtoEnum(Name = "IndicatorWarn")]
        IndicatorWarn = 1
    }
}
