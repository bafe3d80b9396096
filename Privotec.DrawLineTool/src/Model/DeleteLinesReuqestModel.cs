using Newtonsoft.Json;
using System.Collections.Generic;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 画线工具删除线条的请求模型
    /// </summary>
    public class DeletelinesReuqest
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
        /// 删除线条集合
        /// </summary>
        [JsonProperty("lines")]
        public List<DeleteRequestData> Lines { get; set; } = new List<DeleteRequestData>();
    }

    /// <summary>
    /// 删除线条符合数据。
    /// </summary>
    public class DeleteRequestData
    {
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
        /// 线条唯一ID集合。
        /// </summary>
        [JsonProperty("line_ids")]
        public List<long> IDs { get; set; } = new List<long>();
    }
}
