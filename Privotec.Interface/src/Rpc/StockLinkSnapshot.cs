/*
 * Protobuf snapshot of stock link content with a cache flag and an error text, both strings
 * defaulting to empty.
 */
using ProtoBuf;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public class StockLinkSnapshot
    {
        [ProtoMember(1)]
        public string StockLinkContent { get; set; } = string.Empty;

        [ProtoMember(2)]
        public bool IsFromCache { get; set; }

        [ProtoMember(3)]
        public string ErrorMessage { get; set; } = string.Empty;
    }
}
