/*
 * Holds the data shapes that are written to JSON and read back for device, launch and receipt
 * messages, plus server and site lists. JsonProperty attributes fix each wire key, so renaming a
 * C# property leaves the JSON unchanged, while classes without them use the property names as
 * keys. Most fields start with fixed defaults or with values from GetInfoHelper taken when the
 * object is created. Nested defaults chain: a new LaunchDataModel already holds one LaunchData,
 * whose obj is a fresh LoginSubscriptionObject.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Privotec.WelnoLio.GMSClientSDK
{
    /// <summary>
    /// Each new instance calls GetInfoHelper for the system name, Windows version and MAC address
    /// at construction; Imei has no default and stays null until set.
    /// </summary>
    public class DeviceInfo
    {
        [JsonProperty(PropertyName = "imei")]
        public string Imei { get; set; }
        [JsonProperty(PropertyName = "sys_name")]
        public string SystemName { get; set; } = GetInfoHelper.GetSystemName();
        [JsonProperty(PropertyName = "sys_verison")]
        public string SystemVerison { get; set; } = GetInfoHelper.GetWindowsVersion();
        [JsonProperty(PropertyName = "imsi")]
        public string Imsi { get; set; } = string.Empty;
        [JsonProperty(PropertyName = "mac_address")]
        public string MacAddress { get; set; } = GetInfoHelper.GetMacAddress();
        [JsonProperty(PropertyName = "phone_model")]
        public string PhoneModel { get; set; } = string.Empty;
    }

    /// <summary>
    /// UdID has no default and is null until the caller sets it. ClientVersion repeats the version
    /// string used in DeviceSubscriptionObject, so the two must be changed together to stay alike.
    /// </summary>
    public class ClienInfo
    {
        [JsonProperty(PropertyName = "udid")]
        public string UdID { get; set; }
        [JsonProperty(PropertyName = "client_version")]
        public string ClientVersion { get; set; } = "3.0.2.41";
        [JsonProperty(PropertyName = "program_id")]
        public string ProgramId { get; set; } = "7016";
        [JsonProperty(PropertyName = "source_id")]
        public string SourceID { get; set; } = "800";
        [JsonProperty(PropertyName = "function_bit")]
        public string FunctionBit { get; set; } = string.Empty;
    }

    /// <summary>
    /// Starts with an empty list, unlike LaunchDataModel, so entries must be added before it
    /// carries any device data.
    /// </summary>
    public class DeviceUpdateDataModel
    {
        [JsonProperty(PropertyName = "data")]
        public List<DeviceUpdateData> Datas { get; set; } = new List<DeviceUpdateData>();
    }

    public class DeviceUpdateData
    {
        [JsonProperty(PropertyName = "group")]
        public string Group { get; set; } = "device_info";
        [JsonProperty(PropertyName = "method")]
        public string Method { get; set; } = "add";
        [JsonProperty(PropertyName = "obj")]
        public DeviceSubscriptionObject Object { get; set; } = new DeviceSubscriptionObject();
    }

    public class DeviceSubscriptionObject
    {
        [JsonProperty(PropertyName = "app_id")]
        public string AppID { get; set; } = "43";
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "free";
        [JsonProperty(PropertyName = "channel")]
        public string Channel { get; set; } = "pc";
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; } = "3.0.2.41";
        /// <summary>
        /// Filled from GetInfoHelper at construction, like the version field in DeviceInfo, but
        /// sent under the key system_verison rather than sys_verison.
        /// </summary>
        [JsonProperty(PropertyName = "system_verison")]
        public string SystemVerison { get; set; } = GetInfoHelper.GetWindowsVersion();
        [JsonProperty(PropertyName = "ui")]
        public string UI { get; set; } = string.Empty;
        [JsonProperty(PropertyName = "ext_ui")]
        public string ExtUI { get; set; } = string.Empty;
        [JsonProperty(PropertyName = "device_token")]
        public string DeviceToken { get; set; } = string.Empty;
        [JsonProperty(PropertyName = "system_switch")]
        public string SystemSwitch { get; set; } = "1";
        [JsonProperty(PropertyName = "in_device_switch")]
        public string InDeviceSwitch { get; set; } = "1";
        /// <summary>
        /// Uses the MAC address from GetInfoHelper as the external device id, the same value
        /// DeviceInfo sends as mac_address.
        /// </summary>
        [JsonProperty(PropertyName = "ext_device_id")]
        public string ExtDeviceID { get; set; } = GetInfoHelper.GetMacAddress();
        [JsonProperty(PropertyName = "device_env")]
        public string DeviceEnv { get; set; } = string.Empty;
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Newtonsoft.Json maps keys to the property names; both
    /// lists are null until set.
    /// </summary>
    internal class GMSConfgModel
    {
        public List<string> ServerNames { get; set; }
        public List<IPConfig> ServerSites { get; set; }
    }

    internal class IPConfig
    {
        public string IPAddress { get; set; }
        public int Port { get; set; }
    }

    public class LaunchDataModel
    {
        /// <summary>
        /// The initializer puts one default LaunchData in the list, so serializing a new instance
        /// already sends a single thspush login entry.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public List<LaunchData> LaunchDatas { get; set; } = new List<LaunchData>() { new LaunchData() };
    }

    public class LaunchData
    {
        [JsonProperty(PropertyName = "group")]
        public string Group { get; set; } = "thspush";
        [JsonProperty(PropertyName = "method")]
        public string Method { get; set; } = "login";
        [JsonProperty(PropertyName = "obj")]
        public LoginSubscriptionObject Object { get; set; } = new LoginSubscriptionObject();
    }

    public class LoginSubscriptionObject
    {
        [JsonProperty(PropertyName = "app_id")]
        public string AppID { get; set; } = "43";
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "free";
        [JsonProperty(PropertyName = "channel")]
        public string Channel { get; set; } = "pc";
    }

    /// <summary>
    /// The identity fields have no defaults and are null until set, while ReceiptList starts empty.
    /// </summary>
    internal class MsgReplayModel
    {
        [JsonProperty(PropertyName = "user_id")]
        public string UserID { get; set; }
        [JsonProperty(PropertyName = "device_id")]
        public string DeviceID { get; set; }
        [JsonProperty(PropertyName = "app_id")]
        public string AppID { get; set; }
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; }
        [JsonProperty(PropertyName = "receipt_list")]
        public List<ReceiptModel> ReceiptList { get; set; } = new List<ReceiptModel>();
    }

    internal class ReceiptModel
    {
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }
        [JsonProperty(PropertyName = "time")]
        public double Time { get; set; }
        [JsonProperty(PropertyName = "receipt_type")]
        public int ReceiptType { get; set; }
        [JsonProperty(PropertyName = "passthrough")]
        public int Passthrough { get; set; }
        [JsonProperty(PropertyName = "log_type")]
        public string LogType { get; set; }
        [JsonProperty(PropertyName = "error_code")]
        public int ErrorCode { get; set; }
        [JsonProperty(PropertyName = "push_type")]
        public int PushType { get; set; }
        /// <summary>
        /// Null by default; with Newtonsoft.Json's default settings it is written as a JSON null,
        /// not an empty object.
        /// </summary>
        [JsonProperty(PropertyName = "client_upload_customize")]
        public Dictionary<string, string> ClientUploadCustomize { get; set; }
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; } = "1001";
    }

    /// <summary>
    /// Keys are the property names. Both lists start empty, so a key missing from the JSON leaves
    /// an empty list rather than null.
    /// </summary>
    public class ServerInfoModel
    {
        public List<Server> ServerList { get; set; } = new List<Server>();
        public List<Site> Sites { get; set; } = new List<Site>();
    }

    public class Server
    {
        public string Name { get; set; }
    }

    public class Site
    {
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
