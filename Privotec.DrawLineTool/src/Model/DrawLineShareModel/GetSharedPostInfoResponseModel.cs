/*
 * Status envelope whose data holds a single SharePlanRecommendModel rather than a list. It has no
 * access modifier, so it is internal.
 */
using Newtonsoft.Json;

namespace Privotec.DrawLineTool.Model.DrawLineShareModel
{
    class GetSharedPostInfoResponseModel
    {
        [JsonProperty("status_code")]
        public int Code { get; set; }

        [JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        [JsonProperty("data")]
        public SharePlanRecommendModel Data { get; set; } = new SharePlanRecommendModel();
    }
}
