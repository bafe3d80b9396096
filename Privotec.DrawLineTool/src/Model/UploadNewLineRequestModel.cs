using Newtonsoft.Json;
using System.Collections.Generic;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 上传新建线条的请求模型
    /// </summary>
    public class UploadNewLineRequest
    {
        /// <summary>
        /// 品种市场。
        /// </summary>
        [JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        /// <summary>
        /// 证券代码。
        /// </summary>
        [JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// 设备ID。
        /// </summary>
        [JsonProperty("device_id")]
        public string DeviceID { get; set; } = string.Empty;

        /// <summary>
        /// 线条集合。
        /// </summary>
        [JsonProperty("lines")]
        public List<UploadLineMode> LineList { get; set; } = new List<UploadLineMode>();
    }

    /// <summary>
    /// 上传新建线条的数据子模型
    /// </summary>
    public class UploadLineMode
    {
        /// <summary>
        /// 线条唯一ID
        /// </summary>
        [JsonProperty("line_id")]
        public long ID { get; set; }

        /// <summary>
        /// 线条类型。
        /// </summary>
        [JsonProperty("line_type")]
        public int LineType { get; set; }

        /// <summary>
        /// K线类型。
        /// </summary>
        [JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        /// <summary>
        /// 补充返回K线的数据。
        /// </summary>
        [JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        /// <summary>
        /// 线条来源 默认 1 代表画线系统。
        /// </summary>
        [JsonProperty("source")]
        public int Source { get; set; } = 1;

        /// <summary>
        /// 线条序列化数据，XmlData。
        /// </summary>
        [JsonProperty("line_data")]
        public string LineXmlData { get; set; } = string.Empty;
    }
}
