/*
 * Payload describing one drawing share: the security, market, period, time range, picture and
 * variety fields, plus the lines to share. Its own keys are camelCase. Each line uses the
 * snake_case line_type, page and line_data keys of DownloadSharedLineModel, but has no line_id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Privotec.DrawLineTool.Model.DrawLineShareModel.WebInteractModel
{
    public class DrawLineShareInfoModel
    {
        /// <summary>
        /// bizType is an int here, as is biz_type in RecommendShareModel.
        /// </summary>
        [JsonProperty("bizType")]
        public int BizType { get; set; }

        [JsonProperty("codeName")]
        public string CodeName { get; set; } = string.Empty;

        [JsonProperty("code")]
        public string Code { get; set; } = string.Empty;

        [JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        /// <summary>
        /// marketNumber is a separate string from market, and both are kept as strings.
        /// </summary>
        [JsonProperty("marketNumber")]
        public string MarketNumber { get; set; } = string.Empty;

        [JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        [JsonProperty("periodName")]
        public string PeriodName { get; set; } = string.Empty;

        [JsonProperty("startTime")]
        public string StartTime { get; set; } = string.Empty;

        [JsonProperty("endTime")]
        public string EndTime { get; set; } = string.Empty;

        [JsonProperty("pic")]
        public string Picture { get; set; } = string.Empty;

        [JsonProperty("varietyCode")]
        public string VarietyCode { get; set; } = string.Empty;

        [JsonProperty("varietyName")]
        public string VarietyName { get; set; } = string.Empty;

        [JsonProperty("lines")]
        public List<SharedDrawlineXMLData> Lines { get; set; } = new List<SharedDrawlineXMLData>();
    }

    public class SharedDrawlineXMLData
    {
        [JsonProperty("line_type")]
        public int LineType { get; set; }

        [JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        /// <summary>
        /// line_data carries the line as a string, exposed as XmlData.
        /// </summary>
        [JsonProperty("line_data")]
        public string XmlData { get; set; } = string.Empty;
    }
}
