/*
 * Protobuf contract listing securities added to and removed from the self-selected stock list; the
 * constructor starts both lists empty rather than null.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public class SelfStockChangedEventArgsDto
    {
        public SelfStockChangedEventArgsDto()
        {
            Added = new List<SecurityDto>();
            Removed = new List<SecurityDto>();
        }

        [ProtoMember(1)]
        public List<SecurityDto> Added { get; set; }

        [ProtoMember(2)]
        public List<SecurityDto> Removed { get; set; }
    }
}
