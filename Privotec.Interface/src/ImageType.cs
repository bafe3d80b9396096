/*
 * Image states marked as a protobuf-net contract. Each member's ProtoEnum name matches its
 * identifier. Values are implicit, so inserting a member shifts every later one.
 */
using ProtoBuf;
namespace Privotec.Interface
{
    [ProtoBuf.ProtoContract()]
    public enum ImageType
    {
        [ProtoBuf.ProtoEnum(Name = "Able")]
        Able,
        [ProtoBuf.ProtoEnum(Name = "DisAble")]
        DisAble,
        [ProtoBuf.ProtoEnum(Name = "Flashing")]
        Flashing,
        [ProtoBuf.ProtoEnum(Name = "None")]
        None
    }
}
