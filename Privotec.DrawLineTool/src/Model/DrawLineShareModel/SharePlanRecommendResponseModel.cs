/*
 * Reply shapes for plan recommendations: a status envelope over a list of entries. Each entry
 * groups the author (user), the shared plan (share), its post and extra tag details. Every nested
 * object and string starts non-null, so a section absent from the JSON yields an empty object
 * rather than null. Newtonsoft.Json binds each snake_case key through JsonProperty, and
 * GetSharedPostInfoResponseModel reuses SharePlanRecommendModel for a single entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Privotec.DrawLineTool.Model.DrawLineShareModel
{
    public class SharePlanRecommendResponseModel
    {
        [JsonProperty("status_code")]
        public int Code { get; set; }

        [JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        [JsonProperty("data")]
        public List<SharePlanRecommendModel> Data { get; set; } = new List<SharePlanRecommendModel>();
    }

    public class SharePlanRecommendModel
    {
        [JsonProperty("user")]
        public RecommendUserModel User { get; set; } = new RecommendUserModel();

        [JsonProperty("share")]
        public RecommendShareModel Share { get; set; } = new RecommendShareModel();

        [JsonProperty("post")]
        public RecommendPostModel Post { get; set; } = new RecommendPostModel();

        [JsonProperty("extra")]
        public RecommendExtraModel Extra { get; set; } = new RecommendExtraModel();
    }

    public class RecommendUserModel
    {
        [JsonProperty("userid")]
        public long UserId { get; set; }

        /// <summary>
        /// vip_user is read as an int, not a bool.
        /// </summary>
        [JsonProperty("vip_user")]
        public int VipUser { get; set; }

        [JsonProperty("tag")]
        public string Tag { get; set; } = string.Empty;

        [JsonProperty("nickname")]
        public string NickName { get; set; } = string.Empty;

        [JsonProperty("avatar")]
        public string Avatar { get; set; } = string.Empty;
    }

    public class RecommendShareModel
    {
        [JsonProperty("code_expire")]
        public bool CodeExpire { get; set; }

        [JsonProperty("biz_type")]
        public int BizType { get; set; }

        /// <summary>
        /// share_id, latest_share_id, plan_id and subscribed_share_id are strings here, whereas
        /// SubscribedPlanResponseData reads share_id, latest_share_id and plan_id as longs.
        /// </summary>
        [JsonProperty("share_id")]
        public string ShareID { get; set; } = string.Empty;

        [JsonProperty("latest_share_id")]
        public string LatestShareID { get; set; } = string.Empty;

        [JsonProperty("plan_id")]
        public string PlanID { get; set; } = string.Empty;

        [JsonProperty("period_name")]
        public string PeriodName { get; set; } = string.Empty;

        /// <summary>
        /// The pic key is exposed as ImageUrl, while SubscribedPlanResponseData maps the same key
        /// to PictureAddress.
        /// </summary>
        [JsonProperty("pic")]
        public string ImageUrl { get; set; } = string.Empty;

        [JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        [JsonProperty("code_name")]
        public string CodeName { get; set; } = string.Empty;

        /// <summary>
        /// Code here maps hq_code; on the envelope, Code is the status_code.
        /// </summary>
        [JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        [JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        [JsonProperty("subscribed_share_id")]
        public string SubscribedShareID { get; set; } = string.Empty;
    }

    public class RecommendPostModel
    {
        [JsonProperty("pid")]
        public long Pid { get; set; }

        /// <summary>
        /// timestamp is read as a raw long, and no unit or conversion is applied here.
        /// </summary>
        [JsonProperty("timestamp")]
        public long TimeStamp { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; } = string.Empty;

        [JsonProperty("comment_num")]
        public int CommentNumber { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; } = string.Empty;

        [JsonProperty("post_type")]
        public int PostType { get; set; }
    }

    public class RecommendExtraModel
    {
        /// <summary>
        /// tag_info is exposed as TagInfomation and starts as an empty ExtraTagInfoModel.
        /// </summary>
        [JsonProperty("tag_info")]
        public ExtraTagInfoModel TagInfomation { get; set; } = new ExtraTagInfoModel();
    }

    public class ExtraTagInfoModel
    {
        [JsonProperty("tag_type")]
        public int TagType { get; set; }

        [JsonProperty("tag_code")]
        public string TagCode { get; set; } = string.Empty;

        [JsonProperty("tag_name")]
        public string TagName { get; set; } = string.Empty;
    }
}
