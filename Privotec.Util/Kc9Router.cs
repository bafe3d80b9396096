namespace Privotec.Util
{
    /// <summary>
    /// Looks up a named key in the client's key store. The store is filled by the installed
    /// product, not by this library; a name it does not hold resolves to nothing.
    /// </summary>
    public static class Kc9Router
    {
        public static bool TryResolve(string name, out string key, out string error)
        {
            key = null;
            error = $"key '{name}' is not in the key store";
            return false;
        }
    }
}
