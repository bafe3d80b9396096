/*
 * Maps a JSON reply for downloading lines with Newtonsoft.Json. A status code and message wrap a
 * data body that names a market and a code and holds a list of entries; each entry has a numeric
 * id, a version and the line content as one string. Every string, object and list starts non-null,
 * so a field absent from the JSON leaves an empty value rather than null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Privotec.DrawLineTool
{

    public class DownloadLinesResponse
    {
        /// <summary>
        /// 状态码
        /// </summary>
        [JsonProperty("status_code")]
        public int Code { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        [JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        /// <summary>
        /// 数据体
        /// </summary>
        [JsonProperty("data")]
        public DownloadLineResponseData Data { get; set; } = new DownloadLineResponseData();
    }

    public class DownloadLineResponseData
    {
        /// <summary>
        /// 市场编码
        /// </summary>
        [JsonProperty("market")]
        public string Market { get; set; } = string.Empty;
        /// <summary>
        /// 代码
        /// </summary>
        [JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;
        /// <summary>
        /// 平仓线列表
        /// </summary>
        [JsonProperty("line_list")]
        public List<DownloadLineModel> LineList { get; set; } = new List<DownloadLineModel>();
    }
    /// <summary>
    /// LineXmlData keeps the line_data text exactly as received; nothing here parses it.
    /// </summary>
    public class DownloadLineModel
    {
        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty("line_id")]
        public long ID { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// 平仓线数据
        /// </summary>
        [JsonProperty("line_data")]
        public string LineXmlData { get; set; } = string.Empty;

    }
}
