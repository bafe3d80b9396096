/*
 * Plain JSON data classes for an authentication payload, mapped to snake_case keys through
 * Newtonsoft JsonProperty attributes, with AuthInfoModel nesting the login, device and client
 * sections.
 */
using Newtonsoft.Json;

namespace Privotec.WelnoLio.GMSClientSDK
{
    public class AuthHead
    {
        [JsonProperty("trace_id")]
        public string TraceID { get; set; }
    }

    public class AuthInfoModel
    {
        /// <summary>
        /// The nested sections start as new instances and ExtendedInfo starts as an empty string,
        /// so a freshly built model serializes them as objects and "" rather than null.
        /// </summary>
        [JsonProperty("login_info")]
        public LoginInfo LoginInfo { get; set; } = new LoginInfo();

        [JsonProperty("device_info")]
        public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();

        [JsonProperty("client_info")]
        public ClienInfo ClienInfo { get; set; } = new ClienInfo();

        [JsonProperty("extended_info")]
        public string ExtendedInfo { get; set; } = string.Empty;
    }

    public class LoginInfo
    {
        [JsonProperty("passport")]
        public string Passport { get; set; }

        [JsonProperty("signature")]
        public string Signature { get; set; }

        [JsonProperty("charset")]
        public string CharSet { get; set; } = "GB2312";
    }
}
