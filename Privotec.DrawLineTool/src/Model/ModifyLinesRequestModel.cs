using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 修改线条的请求模型。
    /// </summary>
    public class ModifiedLinesRequest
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
        public List<ModifiedRequestData> LineList { get; set; } = new List<ModifiedRequestData>();
    }

    /// <summary>
    /// 修改线条的数据子模型
    /// </summary>
    public class ModifiedRequestData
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
        /// 线条版本。
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// 线条序列化数据。
        /// </summary>
        [JsonProperty("line_data")]
        public string LineXmlData { get; set; } = string.Empty;
    }
}
