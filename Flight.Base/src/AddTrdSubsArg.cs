using System.Collections.Generic;
using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// The contract groups the trade side is asked to follow, each "&lt;class code&gt;.&lt;exchange&gt;"
    /// (ProductClass.ToCode, Exchange_F), as the contract query builds them.
    /// </summary>
    [ProtoContract]
    public class AddTrdSubsArg
    {
        [ProtoMember(1)]
        public List<string> Symbol { get; set; } = new List<string>();
    }
}
