/*
 * Reads and writes configuration as JSON strings, either a whole config by type name or one
 * property by path, and exposes a ConfigChanged event.
 */
using Flight.Base;
using System;

namespace Privotec.Interface.Rpc
{
    public interface IConfigService
    {
        string GetConfigJson(string configTypeName);

        void SetConfigJson(string configTypeName, string configJson);

        string GetPropertyJson(string configTypeName, string propertyPath);

        void SetPropertyJson(string configTypeName, string propertyPath, string valueJson);

        event Action<ConfigChangedEventArgs> ConfigChanged;
    }
}
