/*
 * Protobuf contract carrying a security's market and code as plain strings.
 */
using ProtoBuf;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public class SecurityDto
    {
        [ProtoMember(1)]
        public string Market { get; set; }

        [ProtoMember(2)]
        public string Code { get; set; }
    }
}
