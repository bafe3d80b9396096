/*
 * Top-level device report wrapper; Datas serializes under the data key and starts empty.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Privotec.WelnoLio.GMSClientSDK {
    /// <summary>
    /// 设备终端版本上报
    /// </summary>
    public class DeviceUpdateDataModel {
        [JsonPropertyName("data")]
        public List<DeviceUpdateData> Datas { get; set; } = new List<DeviceUpdateData>();

    }
 
}
