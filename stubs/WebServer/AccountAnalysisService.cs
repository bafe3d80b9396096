// Stand-in for the account-analysis service (the real one can't be had), served by WebServer:
// - /account_analysis/upload: the form 011's AccountAnalyzeWebHelper.UploadToCapital posts; its
//   wtdata is URL-encoded hex of AES-CBC (the client's capital key, zero IV) over base64 of Snappy
//   over the URL-encoded JSON. The account's JSON is kept; a field that does not decode is refused.
// - /account_analysis/calculate_status: an account's calculation is done (1) once an upload of it
//   was kept; before that the job is unknown (-1).
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Privotec.Util.CryptoUtil;

namespace WebServer
{
    public class AccountAnalysisService
    {
        /// <summary>The key 011's client encrypts its uploads under.</summary>
        private const string CapitalKey = "CAPITAL_KEY_HERE";

        private readonly ConcurrentDictionary<string, JObject> _uploads = new ConcurrentDictionary<string, JObject>();

        /// <summary>The last upload kept for an account (its zjzh), or null.</summary>
        public JObject Upload(string account) => _uploads.TryGetValue(account, out JObject upload) ? upload : null;

        public object Answer(string path, string requestBody, Func<string, string> decrypt)
        {
            if (path == "/account_analysis/upload")
            {
                var form = requestBody.Split('&').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty);
                try
                {
                    string hex = WebUtility.UrlDecode(form["wtdata"]);
                    byte[] compressed = Convert.FromBase64String(Cryptography.AESDecrypt(CapitalKey, hex, "0000000000000000", false));
                    _uploads[form["zjzh"]] = JObject.Parse(WebUtility.UrlDecode(Encoding.UTF8.GetString(Snappier.Snappy.DecompressToArray(compressed))));
                    return new { ret_code = 0, ret_msg = "success" };
                }
                catch (Exception ex)
                {
                    return new { ret_code = -1, ret_msg = "wtdata does not decode: " + ex.Message };
                }
            }
            if (path == "/account_analysis/calculate_status")
            {
                string account = decrypt((string)JObject.Parse(requestBody)["account"]);
                if (!_uploads.ContainsKey(account))
                    return new { code = -1, msg = "jobId不存在" };
                return new { code = 0, msg = "success", data = new { status = "1.0", time = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString(), step_name = "计算完成", err_code = "0.0" } };
            }
            return null;
        }
    }
}
