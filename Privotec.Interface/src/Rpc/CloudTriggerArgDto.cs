/*
 * Protobuf contract for a cloud warning trigger notice, filled field by field from CloudTriggerArg
 * by DtoExtension.ToDto; each ProtoMember number is a wire tag and must not be renumbered or
 * reused.
 */
using ProtoBuf;
using System;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public class CloudTriggerArgDto
    {
        [ProtoMember(1)]
        public string Title { get; set; }
        [ProtoMember(2)]
        public string Message { get; set; }
        [ProtoMember(3)]
        public string MarketId { get; set; }
        [ProtoMember(4)]
        public string Code { get; set; }
        [ProtoMember(5)]
        public string WarnId { get; set; }
        [ProtoMember(6)]
        public DateTime TriggerTime { get; set; }
        [ProtoMember(7)]
        public WarnStatus Status { get; set; }
        [ProtoMember(8)]
        public CloudTriggerType TriggerType { get; set; }
    }
}
