/*
 * Shared RPC constants: a timeout and the add_/remove_ event accessor prefixes.
 */
namespace Jalsavan.Sdk {
	public class RpcConstant {
		public const int EventSubTimeout = 10;
		public const string AddEventPrefix = "add_";
		public const string RemoveEventPrefix = "remove_";

	}
}
