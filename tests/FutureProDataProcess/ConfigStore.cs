/*
 * Keeps each config as a JSON object in memory, keyed by config type name, and lets callers read
 * or write either the whole config or one property addressed by a dotted path. Property access
 * goes through Parent, which walks the path and creates any missing intermediate objects, so even
 * reads can add entries. Every write raises ConfigChanged after the value is stored, with "*" as
 * the path for whole-config writes.
 */
using System.Text.Json.Nodes;
using Privotec.Interface.Rpc;

namespace FutureProDataProcess
{
    /// <summary>
    /// The data process's config store, in memory: JSON per config key; a property set by its
    /// dotted path raises ConfigChanged with the path and the new value, a whole config with "*".
    /// </summary>
    public class ConfigStore : IConfigService
    {
        private readonly Dictionary<string, JsonObject> _configs = new Dictionary<string, JsonObject>();

        public event Action<ConfigChangedEventArgs> ConfigChanged;

        public string GetConfigJson(string configTypeName) => Config(configTypeName).ToJsonString();

        public void SetConfigJson(string configTypeName, string configJson)
        {
            _configs[configTypeName] = JsonNode.Parse(configJson).AsObject();
            // The event carries the caller's original JSON text, not a reserialisation of the
            // stored object.
            ConfigChanged?.Invoke(new ConfigChangedEventArgs { ConfigType = configTypeName, PropertyPath = "*", NewValueJson = configJson });
        }

        /// <summary>
        /// Returns null when the last segment is absent, but any missing intermediate objects are
        /// still created on the way.
        /// </summary>
        public string GetPropertyJson(string configTypeName, string propertyPath) => Parent(configTypeName, propertyPath, out var name)?[name]?.ToJsonString();

        public void SetPropertyJson(string configTypeName, string propertyPath, string valueJson)
        {
            Parent(configTypeName, propertyPath, out var name)[name] = JsonNode.Parse(valueJson);
            ConfigChanged?.Invoke(new ConfigChangedEventArgs { ConfigType = configTypeName, PropertyPath = propertyPath, NewValueJson = valueJson });
        }

        /// <summary>
        /// An unknown config type is stored as an empty object on first touch, so GetConfigJson
        /// returns "{}" for it.
        /// </summary>
        private JsonObject Config(string configTypeName) =>
            _configs.TryGetValue(configTypeName, out var config) ? config : _configs[configTypeName] = new JsonObject();

        private JsonObject Parent(string configTypeName, string propertyPath, out string name)
        {
            // For "Trade.Lots" the parts are ["Trade", "Lots"]: the loop visits "Trade" and name
            // is "Lots". A path without a dot resolves to the config root.
            var parts = propertyPath.Split('.');
            var node = Config(configTypeName);
            // If an intermediate node holds an array or scalar, AsObject throws.
            for (int i = 0; i < parts.Length - 1; i++)
                node = (node[parts[i]] ??= new JsonObject()).AsObject();
            name = parts[parts.Length - 1];
            return node;
        }
    }
}
