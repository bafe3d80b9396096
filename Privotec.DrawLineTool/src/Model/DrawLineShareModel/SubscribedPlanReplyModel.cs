/*
 * Status envelope over a list of subscribed plans. Each plan holds numeric identifiers, a deleted
 * flag, a numeric post time, and strings for the title, the author, the images and the start and
 * end times.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Privotec.DrawLineTool.Model.DrawLineShareModel
{
    public class SubscribedPlanReplyModel
    {
        [JsonProperty("status_code")]
        public int Code { get; set; }

        [JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        [JsonProperty("data")]
        public List<SubscribedPlanResponseData> Data { get; set; } = new List<SubscribedPlanResponseData>();
    }

    public class SubscribedPlanResponseData
    {
        [JsonProperty("share_id")]
        public long ShareID { get; set; }

        /// <summary>
        /// LatestShareID sits beside ShareID, and both are longs, unlike the string ids in the
        /// recommendation reply.
        /// </summary>
        [JsonProperty("latest_share_id")]
        public long LatestShareID { get; set; }

        [JsonProperty("user_id")]
        public long UserID { get; set; }

        [JsonProperty("plan_id")]
        public long PlanID { get; set; }

        [JsonProperty("pid")]
        public long PID { get; set; }

        [JsonProperty("deleted")]
        public bool Deleted { get; set; }

        /// <summary>
        /// post_time is a long while start_time and end_time are strings, and no conversion happens
        /// here.
        /// </summary>
        [JsonProperty("post_time")]
        public long PostTime { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; } = string.Empty;

        [JsonProperty("nickname")]
        public string Nickname { get; set; } = string.Empty;

        [JsonProperty("avatar")]
        public string Avatar { get; set; } = string.Empty;

        /// <summary>
        /// The pic key becomes PictureAddress.
        /// </summary>
        [JsonProperty("pic")]
        public string PictureAddress { get; set; } = string.Empty;

        [JsonProperty("start_time")]
        public string StartTime { get; set; } = string.Empty;

        [JsonProperty("end_time")]
        public string EndTime { get; set; } = string.Empty;
    }
}
