/*
 * Request payloads for System.Text.Json: client identity fields, and a device-update entry that
 * wraps a subscription object under the group, method and obj keys. Every property carries a
 * JsonPropertyName attribute, so the keys on the wire stay fixed even if a C# property is renamed.
 * Most properties have preset defaults, so a newly constructed object already serializes to a
 * filled-in payload.
 */
using System.Text.Json.Serialization;

namespace Privotec.WelnoLio.GMSClientSDK {
    /// <summary>
    /// UdID is the only property here without an initializer, so it stays null and is written as
    /// null under default serializer options unless a caller sets it.
    /// </summary>
    public class ClienInfo {

        [JsonPropertyName("udid")]
        public string UdID { get; set; }

        /// <summary>
        /// This default matches the literal in DeviceSubscriptionObject.Version, but the two are
        /// separate strings, so changing one does not change the other.
        /// </summary>
        [JsonPropertyName("client_version")]
        public string ClientVersion { get; set; } = "3.0.2.41";

        [JsonPropertyName("program_id")]
        public string ProgramId { get; set; } = "7016";

        [JsonPropertyName("source_id")]
        public string SourceID { get; set; } = "800";

        /// <summary>
        /// Defaults to an empty string rather than null, so the key is always emitted with "" when
        /// left unset.
        /// </summary>
        [JsonPropertyName("function_bit")]
        public string FunctionBit { get; set; } = string.Empty;

    }

    /// <summary>
    /// One entry of the device update list; a new instance defaults to group device_info and method
    /// add.
    /// </summary>
    public class DeviceUpdateData {

        [JsonPropertyName("group")]
        public string Group { get; set; } = "device_info";

        [JsonPropertyName("method")]
        public string Method { get; set; } = "add";

        /// <summary>
        /// Constructing this entry also builds a DeviceSubscriptionObject, whose initializers call
        /// GetInfoHelper for the Windows version and MAC address, so every new DeviceUpdateData
        /// triggers those lookups.
        /// </summary>
        [JsonPropertyName("obj")]
        public DeviceSubscriptionObject Object { get; set; } = new DeviceSubscriptionObject();

    }

    /// <summary>
    /// 订阅参数
    /// </summary>
    public class DeviceSubscriptionObject {
        /// <summary>
        /// 客户端应用id 【定值】
        /// </summary>
        [JsonPropertyName("app_id")]
        public string AppID { get; set; } = "43";

        /// <summary>
        /// 客户端应用类型 【定值】
        /// </summary>
        [JsonPropertyName("app_type")]
        public string AppType { get; set; } = "free";

        /// <summary>
        /// 渠道号 【定值】
        /// </summary>
        [JsonPropertyName("channel")]
        public string Channel { get; set; } = "pc";

        /// <summary>
        /// 同花顺客户端一级版本 + 二级版本（windows 和 android 系统上报前两级版本号即可）
        /// </summary>
        [JsonPropertyName("version")]
        public string Version { get; set; } = "3.0.2.41";

        /// <summary>
        /// 【系统版本号】
        /// </summary>
        [JsonPropertyName("system_verison")]
        public string SystemVerison { get; set; } = GetInfoHelper.GetWindowsVersion();

        /// <summary>
        /// 【手机类型】同花顺专用手机号标识标识（安卓版使用）
        /// </summary>
        [JsonPropertyName("ui")]
        public string UI { get; set; } = string.Empty;

        /// <summary>
        /// 【运营商】（安卓版使用）
        /// </summary>
        [JsonPropertyName("ext_ui")]
        public string ExtUI { get; set; } = string.Empty;

        /// <summary>
        /// 【token】设备token（目前安卓版使用）
        /// </summary>
        [JsonPropertyName("device_token")]
        public string DeviceToken { get; set; } = string.Empty;

        /// <summary>
        /// 【系统消息开关】1:开启 0:关闭
        /// </summary>
        [JsonPropertyName("system_switch")]
        public string SystemSwitch { get; set; } = "1";

        /// <summary>
        /// in_device_switch【软件消息开关】 2022-10 新增手机端存储 1:开启 0:关闭
        /// </summary>
        [JsonPropertyName("in_device_switch")]
        public string InDeviceSwitch { get; set; } = "1";

        /// <summary>
        /// 【必选】外部设备id，若为空服务器使用ip做测试使用，生产上要求mac，windows平台使用【网卡MAC地址】，安卓移动平台使用【imei】
        /// </summary>
        [JsonPropertyName("ext_device_id")]
        public string ExtDeviceID { get; set; } = GetInfoHelper.GetMacAddress();
        /// <summary>
        /// 【定值】device_env参数必选，必须携带device_env-thsiwencai；
        /// 开放平台客户端使用。
        /// </summary>
        [JsonPropertyName("device_env")]
        public string DeviceEnv { get; set; } = string.Empty;

    }

}
