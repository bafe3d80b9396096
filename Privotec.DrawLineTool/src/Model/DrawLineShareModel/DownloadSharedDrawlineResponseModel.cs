/*
 * Shapes for reading, with Newtonsoft.Json, a reply that carries one shared drawing. The reply has
 * a status envelope, then the share's market, hq_code and period, then its lines, each with a
 * type, a page and a line_data string. JsonProperty maps the snake_case keys, and a key missing
 * from the JSON leaves the empty default in place.
 */
using System.Collections.Generic;
using Privotec.DrawLineTool.Util;
using Newtonsoft.Json;

namespace Privotec.DrawLineTool.Model.DrawLineShareModel
{
    public class DownloadSharedDrawlineResponseModel
    {
        [JsonProperty("status_code")]
        public int Code { get; set; }

        [JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        [JsonProperty("data")]
        public DownloadSharedDrawlineModel Data { get; set; } = new DownloadSharedDrawlineModel();
    }

    public class DownloadSharedDrawlineModel
    {
        [JsonProperty("share_id")]
        public long ShareID { get; set; }

        [JsonProperty("user_id")]
        public long UserID { get; set; }

        [JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        /// <summary>
        /// This maps hq_code, not status_code; the status is held by Code on the envelope above.
        /// </summary>
        [JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        [JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        [JsonProperty("line_list")]
        public List<DownloadSharedLineModel> LineList { get; set; } = new List<DownloadSharedLineModel>();
    }

    public class DownloadSharedLineModel
    {
        [JsonProperty("line_id")]
        public long LineID { get; set; }

        [JsonProperty("line_type")]
        public int LineType { get; set; }

        [JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        /// <summary>
        /// line_data arrives as a plain string and is exposed as XmlData.
        /// </summary>
        [JsonProperty("line_data")]
        public string XmlData { get; set; } = string.Empty;
    }
}
