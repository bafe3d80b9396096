using System.IO;
using Newtonsoft.Json.Linq;

namespace Privotec.Util
{
    /// <summary>
    /// Looks up a named key in the client's key store, <c>workspace\KeyStore.json</c> beside the
    /// program (an object of key names and their values). A name it does not hold, or a missing
    /// store, resolves to nothing.
    /// </summary>
    public static class Kc9Router
    {
        /// <summary>The key store file.</summary>
        public static string StorePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "KeyStore.json");

        public static bool TryResolve(string name, out string key, out string error)
        {
            key = null;
            error = null;
            try
            {
                if (File.Exists(StorePath))
                    key = (string)JObject.Parse(File.ReadAllText(StorePath))[name];
            }
            catch (Exception ex)
            {
                error = $"key store '{StorePath}' is not readable: {ex.Message}";
                return false;
            }
            if (!string.IsNullOrEmpty(key))
                return true;
            error = $"key '{name}' is not in the key store";
            return false;
        }
    }
}
