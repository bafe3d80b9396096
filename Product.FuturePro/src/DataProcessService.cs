using Jalsavan.Sdk;
using Privotec.Util.IPC;

namespace Product.FuturePro
{
    /// <summary>
    /// The data process's service of an interface, reached through Jalsavan.Sdk's ServiceProxy under the
    /// interface's assembly-qualified name, as AppService addresses its proxies.
    /// </summary>
    internal static class DataProcessService
    {
        public static T Get<T>(int timeout = 3000) where T : class =>
            ServiceProxy<T>.Create(typeof(T).AssemblyQualifiedName, IPCDataType.ProtoBuf, timeout);
    }
}
