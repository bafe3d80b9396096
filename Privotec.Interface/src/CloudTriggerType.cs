using ProtoBuf;

namespace Privotec.Interface
{
    /// <summary>
    /// 云端预警触发器类型
    /// </summary>
    [ProtoContract]
    public enum CloudTriggerType
    {
        /// <summary>
        /// 指标预警
        /// </summary>
        [ProtoEnum(Name = "INDICATOR")]
        INDICATOR = 0,
        /// <summary>
        /// 基础预警
        /// </summary>
        [ProtoEnum(Name = "BASIC")]
        BASIC = 1,

        // Callers' names for the members above.
        Indicator = INDICATOR,
        Condition = BASIC
    }
}
