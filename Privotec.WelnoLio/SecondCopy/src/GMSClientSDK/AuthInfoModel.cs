/*
 * Defines the JSON request shapes for authentication: an AuthHead that carries a trace id, and an
 * AuthInfoModel that nests login, device and client sections plus a free-form extended string. The
 * keys sent on the wire come from the JsonPropertyName attributes, so renaming a C# property
 * leaves the JSON unchanged. Creating an AuthInfoModel also creates a DeviceInfo, and that runs
 * GetInfoHelper lookups for the OS name, OS version and MAC address.
 */
using System.Net.NetworkInformation;
using System.Text.Json.Serialization;

namespace Privotec.WelnoLio.GMSClientSDK
{
    public class AuthHead
    {
        /// <summary>
        /// traceid
        /// </summary>
        [JsonPropertyName("trace_id")]
        public string TraceID { get; set; }
    }

    public class AuthInfoModel
    {
        /// <summary>
        /// The attribute still applies to the property below despite the blank line. The section
        /// defaults to a new instance, so it is not null after construction.
        /// </summary>
        [JsonPropertyName("login_info")]

        public LoginInfo LoginInfo { get; set; } = new LoginInfo();

        [JsonPropertyName("device_info")]
        public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();

        [JsonPropertyName("client_info")]
        public ClienInfo ClienInfo { get; set; } = new ClienInfo();

        /// <summary>
        /// Defaults to an empty string rather than null, so the key is serialized with an empty
        /// value when nothing is set.
        /// </summary>
        [JsonPropertyName("extended_info")]
        public string ExtendedInfo { get; set; } = string.Empty;
    }

    public class LoginInfo
    {
        [JsonPropertyName("passport")]
        public string Passport { get; set; }

        [JsonPropertyName("signature")]
        public string Signature { get; set; }

        /// <summary>
        /// 客户端字符集编码
        /// </summary>
        [JsonPropertyName("charset")]
        public string CharSet { get; set; } = "GB2312";
    }

    /// <summary>
    /// Three properties are filled by GetInfoHelper calls in their initializers, which run on every
    /// construction. This includes objects created by System.Text.Json before it assigns values
    /// from the incoming JSON.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// imei
        /// </summary>
        [JsonPropertyName("imei")]
        public string Imei { get; set; }

        /// <summary>
        /// 操作系统名称
        /// </summary>
        [JsonPropertyName("sys_name")]
        public string SystemName { get; set; } = GetInfoHelper.GetSystemName();

        /// <summary>
        /// 操作系统版本
        /// </summary>
        [JsonPropertyName("sys_verison")]
        public string SystemVerison { get; set; } = GetInfoHelper.GetWindowsVersion();

        /// <summary>
        /// imsi
        /// </summary>
        [JsonPropertyName("imsi")]
        public string Imsi { get; set; } = string.Empty;

        /// <summary>
        /// 电脑mac 地址，需要在该字段添加电脑的mac信息，与设备认证阶段上传的mac进行对比
        /// </summary>
        [JsonPropertyName("mac_address")]
        public string MacAddress { get; set; } = GetInfoHelper.GetMacAddress();

        /// <summary>
        /// 手机序列号，桌面端为空
        /// </summary>
        [JsonPropertyName("phone_model")]
        public string PhoneModel { get; set; } = string.Empty;

    }

}
