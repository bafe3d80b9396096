/*
 * Protobuf enum of ad fatigue kinds, each tagged with a ProtoEnum name equal to its identifier;
 * the untagged Page member takes value 5, one past everyDayShow.
 */
using ProtoBuf;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public enum AdFatigueType
    {
        [ProtoEnum(Name = "showDate")]
        showDate = 0,

        [ProtoEnum(Name = "show")]
        show = 1,

        [ProtoEnum(Name = "click")]
        click = 2,

        [ProtoEnum(Name = "everyDayClick")]
        everyDayClick = 3,

        [ProtoEnum(Name = "everyDayShow")]
        everyDayShow = 4,

        // Names callers use that match no member above.
        Page
    }
}
