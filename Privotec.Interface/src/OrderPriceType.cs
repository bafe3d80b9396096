using Privotec.Util;
using ProtoBuf;

namespace Privotec.Interface
{
    /// <summary>
    /// Protobuf contract for the order price type.
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum OrderPriceType
    {
        /// <summary>
        /// ProtoMember here marks enum members rather than fields.
        /// </summary>
        [ProtoMember(1)]
        Double,
        [ProtoMember(2)]
        Latest,

        // Names callers use that match no member above.
        LimitPrice
    }
}
