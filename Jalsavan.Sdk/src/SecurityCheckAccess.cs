/*
 * Posts text to a sensitive-content check service and reports whether the text may be used. The
 * request body is JSON with appid and text, and the response is mapped onto
 * SecurityCheckAccessResult. Only an explicit result of false blocks the content.
 */
using Privotec.Util;
using System.Text.Json.Serialization;

namespace Jalsavan.Sdk {
    public class SecurityCheckAccessResult {
        [JsonPropertyName("data")]
        public SecurityCheckAccessData Data { get; set; }
        [JsonPropertyName("status_code")]
        public string StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMessage { get; set; }
    }

    public class SecurityCheckAccessData {
        /// <summary>
        /// Defaults to true, so a reply without a result field counts as passing.
        /// </summary>
        [JsonPropertyName("result")]
        public bool Result { get; set; } = true;
    }


    public class SecurityCheckAccess {
        public static async Task<bool> SensitiveWordCheckAsync(SecurityCheckAccessEnum appID, string content) {
            var sensitiveDataModel = new { appid = (int)appID, text = content };
            string sensitiveDataString = JsonHelper.SerializeObjectByModel(sensitiveDataModel);
            // The URL comes from HttpManager for UrlType.SensitiveNewsDetection, and 1000 is
            // passed to HttpHelper as the timeout argument.
            string responseText = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.SensitiveNewsDetection),sensitiveDataString,"application/json",1000);
            if(!string.IsNullOrEmpty(responseText)) {
                SecurityCheckAccessResult result = JsonHelper.DeserializeObjectByString<SecurityCheckAccessResult>(responseText);
                // An empty response, a body that fails to deserialize, or a reply without data all
                // fall through to true.
                if(result != null && result.Data != null && result.Data.Result == false) {
                    return false;
                } 
            }
            return true;
        }
    }
}
