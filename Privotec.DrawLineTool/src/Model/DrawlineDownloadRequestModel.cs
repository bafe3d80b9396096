using Newtonsoft.Json;
using System.Collections.Generic;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 画线工具下载请求模型
    /// </summary>
    public class DrawlineDownloadRequestModel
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
        /// 需要拉取的线条集合。
        /// </summary>
        [JsonProperty("line_list")]
        public List<long> LineList { get; set; } = new List<long>();
    }
}
