using Newtonsoft.Json;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 画线工具回传上报模型
    /// </summary>
    public class ReportSyncModel
    {
        /// <summary>
        /// 客户端花费时间。
        /// </summary>
        [JsonProperty("client_cost")]
        public long ClinetCost { get; set; }

        /// <summary>
        /// 操作ID，防止重复操作。
        /// </summary>
        [JsonProperty("change_id")]
        public string ChangedID { get; set; } = string.Empty;
    }
}
