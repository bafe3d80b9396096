/*
 * Login handshake payload: a data list of entries with group, method and obj keys, where obj
 * carries the app id, app type and channel.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Privotec.WelnoLio.GMSClientSDK {
    /// <summary>
    /// 登陆握手报文
    /// </summary>
    public class LaunchDataModel {
        /// <summary>
        /// Starts with one default LaunchData (method login), so a new instance already serializes
        /// as a single login entry; adding items appends further entries after it.
        /// </summary>
        [JsonPropertyName("data")]
        public List<LaunchData> LaunchDatas { get; set; } = new List<LaunchData>() { new LaunchData() };
    }

    public class LaunchData {

        [JsonPropertyName("group")]
        public string Group { get; set; } = "thspush";

        [JsonPropertyName("method")]
        public string Method { get; set; } = "login";

        /// <summary>
        /// The app id, type and channel defaults match the literals in DeviceSubscriptionObject,
        /// but they are separate values and must be kept in step by hand.
        /// </summary>
        [JsonPropertyName("obj")]
        public LoginSubscriptionObject Object { get; set; } = new LoginSubscriptionObject();
    }

    /// <summary>
    /// 订阅参数
    /// </summary>
    public class LoginSubscriptionObject {
        /// <summary>
        /// 【客户端应用id】
        /// </summary>
        [JsonPropertyName("app_id")]
        public string AppID { get; set; } = "43";

        /// <summary>
        /// 【客户端应用类型】
        /// </summary>
        [JsonPropertyName("app_type")]
        public string AppType { get; set; } = "free";

        /// <summary>
        /// 【渠道号】
        /// </summary>
        [JsonPropertyName("channel")]
        public string Channel { get; set; } = "pc";

    }

}
