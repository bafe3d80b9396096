/*
 * Account identity and token record that protobuf-net serializes from public fields, not
 * properties, as tags 1-5.
 */
using ProtoBuf;
namespace Flight.Base
{
    [ProtoContract]
    public class CFMMCTradingAccount
    {
        [ProtoMember(1)]
        public string BrokerID;

        [ProtoMember(2)]
        public string ParticipantID;

        [ProtoMember(3)]
        public string AccountID;

        [ProtoMember(4)]
        public int KeyID;

        [ProtoMember(5)]
        public string Token;
    }
}
