/*
 * Protobuf-net contracts for RPC requests and responses, event subscription requests and event
 * notifications. The member numbers define the wire format, so both ends must agree on them.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Jalsavan.Sdk {
	[ProtoContract]
    public class RpcRequest {
        [ProtoMember(1)]
        public string MethodName { get; set; }

        [ProtoMember(2)]
        public string InterfaceName { get; set; }

        /// <summary>
        /// SerializedArgs, ArgumentTypeNames and ArgumentIsNull are read by parameter position.
        /// </summary>
        [ProtoMember(3)]
        public List<byte[]> SerializedArgs { get; set; }

		[ProtoMember(4)]
		public List<string> ArgumentTypeNames { get; set; }

		[ProtoMember(5)]
		public List<bool> ArgumentIsNull { get; set; }
	}

	[ProtoContract]
    public class RpcResponse {
        /// <summary>
        /// Left null when the method returned nothing or returned null.
        /// </summary>
        [ProtoMember(1)]
        public byte[] Result { get; set; }

		[ProtoMember(2)]
		public string ResultTypeName { get; set; }

		/// <summary>
		/// When true, ErrorMsg holds the exception message.
		/// </summary>
		[ProtoMember(3)]
		public bool IsError { get; set; }

		[ProtoMember(4)]
		public string ErrorMsg { get; set; }
    }

	[ProtoContract]
    public class EventSubscriptionRequest {
        [ProtoMember(1)]
        public string EventName { get; set; }

        [ProtoMember(2)]
        public string InterfaceName { get; set; }

        [ProtoMember(3)]
        public bool IsSubscribe { get; set; }
    }

	[ProtoContract]
    public class EventNotification {
        [ProtoMember(1)]
        public string EventName { get; set; }

        [ProtoMember(2)]
        public string InterfaceName { get; set; }

        [ProtoMember(3)]
        public List<byte[]> SerializedArgs { get; set; }

		/// <summary>
		/// An empty name marks a null argument, whose bytes are empty.
		/// </summary>
		[ProtoMember(4)]
		public List<string> ArgumentTypeNames { get; set; }
	}

}
