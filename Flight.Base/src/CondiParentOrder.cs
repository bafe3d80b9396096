/*
 * Exposes a conditional parent order to protobuf. The base ParentOrder's ID, group and child-ID
 * map are re-declared with tags 1-3 and passed straight through to the base. The attached
 * condition order travels as field 4.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Flight.Base
{
    [ProtoContract]
    public class CondiParentOrder : ParentOrder
    {
        /// <summary>
        /// The new modifier hides the base member so a ProtoMember tag can sit here, while the
        /// value is still stored in the base class.
        /// </summary>
        [ProtoMember(1)]
        public new string ParentOrderID
        {
            get
            {
                return base.ParentOrderID;
            }
            set
            {
                base.ParentOrderID = value;
            }
        }

        [ProtoMember(2)]
        public new string GroupID
        {
            get
            {
                return base.GroupID;
            }
            set
            {
                base.GroupID = value;
            }
        }

        [ProtoMember(3)]
        public new Dictionary<string,string> ChildOrderIDs
        {
            get
            {
                return base.ChildOrderIDs;
            }
            set
            {
                base.ChildOrderIDs = value;
            }
        }

        [ProtoMember(4)]
        public CondiRespOrder ConditionOrder { get; set; }

        public CondiParentOrder()
        {

        }
    }
}
