/*
 * Internal receipt payload: fields identifying the user, device and app, plus a receipt_list of
 * ReceiptModel entries. Each property is serialized under a fixed snake_case key through
 * JsonPropertyName, so the C# names do not affect the output.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Privotec.WelnoLio.GMSClientSDK {
    /// <summary>
    /// 消息回执
    /// </summary>
    internal class MsgReplayModel {
        /// <summary>
        /// 客户端id非必须
        /// </summary>
        [JsonPropertyName("user_id")]
        public string UserID { get; set; }

        /// <summary>
        /// 终端id
        /// </summary>
        [JsonPropertyName("device_id")]
        public string DeviceID { get; set; }

        /// <summary>
        /// 客户端应用id
        /// </summary>
        [JsonPropertyName("app_id")]
        public string AppID { get; set; }

        /// <summary>
        /// 客户端应用类型
        /// </summary>
        [JsonPropertyName("app_type")]
        public string AppType { get; set; }


        /// <summary>
        /// Starts as an empty list rather than null, so receipts can be added at once and an empty
        /// list serializes as [] instead of null.
        /// </summary>
        [JsonPropertyName("receipt_list")]
        public List<ReceiptModel> ReceiptList { get; set; } = new List<ReceiptModel>();

    }

    /// <summary>
    /// Unset numeric fields serialize as 0, and unset strings and ClientUploadCustomize as null; ID
    /// is the only member with a non-default initial value.
    /// </summary>
    internal class ReceiptModel {

        [JsonPropertyName("key")]
        public string Key { get; set; }

        /// <summary>
        /// Declared as double, so fractional time values survive serialization instead of being
        /// truncated.
        /// </summary>
        [JsonPropertyName("time")]
        public double Time { get; set; }

        /// <summary>
        /// 1：推送回执
        /// </summary>
        [JsonPropertyName("receipt_type")]
        public int ReceiptType { get; set; }

        /// <summary>
        /// passthrough
        /// </summary>
        [JsonPropertyName("passthrough")]
        public int Passthrough { get; set; }

        /// <summary>
        /// log_type
        /// </summary>
        [JsonPropertyName("log_type")]
        public string LogType { get; set; }

        /// <summary>
        /// 错误码透传
        /// </summary>
        [JsonPropertyName("error_code")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// push_type
        /// </summary>
        [JsonPropertyName("push_type")]
        public int PushType { get; set; }

        /// <summary>
        /// client_upload_customize(可为空)
        /// </summary>
        [JsonPropertyName("client_upload_customize")]
        public Dictionary<string, string> ClientUploadCustomize{ get; set; } 

        /// <summary>
        /// Defaults to a fixed string, so each receipt carries this id unless a caller replaces it.
        /// </summary>
        [JsonPropertyName("id")]
        public string ID { get; set; } = "1001";
    }
}
