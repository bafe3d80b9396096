using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 线条被修改时PUSH回来的数据模型。
    /// </summary>
    public class DrawlinePushDataModel
    {
        /// <summary>
        /// 操作类型（0 为修改 ，1 为删除）。
        /// </summary>
        [JsonProperty("option")]
        public int Option { get; set; }

        /// <summary>
        /// 老版本指示同步回包。
        /// </summary>
        [JsonProperty("oldSync")]
        public bool OldSync { get; set; }

        /// <summary>
        /// 品种市场。
        /// </summary>
        [JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        /// <summary>
        /// 证券代码。
        /// </summary>
        [JsonProperty("hqCode")]
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// 操作来源。
        /// </summary>
        [JsonProperty("from")]
        public string From { get; set; } = string.Empty;

        /// <summary>
        /// 同步线条信息集合,可以包含不同页数。
        /// </summary>
        [JsonProperty("lines")]
        public List<PushLineData> Lines { get; set; } = new List<PushLineData>();

        /// <summary>
        /// 操作ID，防止重复操作。
        /// </summary>
        [JsonProperty("changeId")]
        public string ChangeID { get; set; } = string.Empty;
    }

    /// <summary>
    /// 同步线条数据内容
    /// </summary>
    public class PushLineData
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
        /// 操作ID列表。
        /// </summary>
        [JsonProperty("lineIds")]
        public List<long> IDs { get; set; } = new List<long>();
    }
}
