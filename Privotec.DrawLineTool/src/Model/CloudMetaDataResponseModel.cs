using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 从云端获取数据的响应模型
    /// </summary>
    public class CloudMetaDataResponse
    {
        /// <summary>
        /// 响应代码。
        /// </summary>
        [JsonProperty("status_code")]
        public int Code { get; set; }

        /// <summary>
        /// 响应消息内容。
        /// </summary>
        [JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        /// <summary>
        /// 数据集合。
        /// </summary>
        [JsonProperty("data")]
        public List<MetaDataResponseData> Data { get; set; } = new List<MetaDataResponseData>();
    }

    /// <summary>
    /// 响应数据内容。
    /// </summary>
    public class MetaDataResponseData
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
        /// 返回线条集合。
        /// </summary>
        [JsonProperty("lines")]
        public List<MetaDataLineModel> LineList { get; set; } = new List<MetaDataLineModel>();
    }

    /// <summary>
    /// 极速画线工具数据返回元数据模型
    /// </summary>
    public class MetaDataLineModel
    {
        /// <summary>
        /// 线条唯一ID
        /// </summary>
        [JsonProperty("line_id")]
        public long ID { get; set; }

        /// <summary>
        /// 线条来源 默认 1 代表画线系统。
        /// </summary>
        [JsonProperty("source")]
        public int Source { get; set; } = 1;

        /// <summary>
        /// 线条版本。
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; } = string.Empty;
    }
}
