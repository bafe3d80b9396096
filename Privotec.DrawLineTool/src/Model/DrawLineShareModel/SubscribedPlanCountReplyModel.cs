/*
 * Reply giving subscribed plan counts per security: a status envelope over entries with a market,
 * an hq_code, a name and plan_num. Each entry also has SecuritySelected, which has no JsonProperty
 * and is the only member here that calls the base class's OnPropertyChanged helper.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model.DrawLineShareModel
{
    public class SubscribedPlanCountReplyModel
    {
        [JsonProperty("status_code")]
        public int Code { get; set; }

        [JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        [JsonProperty("data")]
        public List<SubscribePlanCountModel> Data { get; set; } = new List<SubscribePlanCountModel>();
    }

    public class SubscribePlanCountModel : NotifyPropertyChanged
    {
        private bool _securitySelected;

        public bool SecuritySelected
        {
            get { return _securitySelected; }
            set
            {
                OnPropertyChanged(value, ref _securitySelected, nameof(SecuritySelected));
            }
        }

        [JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        [JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        [JsonProperty("code_name")]
        public string CodeName { get; set; } = string.Empty;

        /// <summary>
        /// plan_num is read as a string, not a number.
        /// </summary>
        [JsonProperty("plan_num")]
        public string PlanNumber { get; set; } = string.Empty;
    }
}
