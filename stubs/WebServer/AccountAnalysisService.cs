// Stand-in for the account-analysis service (the real one can't be had), served by WebServer:
// - /account_analysis/upload: the form Flight.Sdk.Business.AccountAnalyze's AccountAnalyzeWebHelper.UploadToCapital posts; its
//   wtdata is URL-encoded hex of AES-CBC (the client's capital key, zero IV) over base64 of Snappy
//   over the URL-encoded JSON. The account's JSON is kept; a field that does not decode is refused.
// - /account_analysis/calculate_status: an account's calculation is done (1) once an upload of it
//   was kept; before that the job is unknown (-1).
// - /futgwapi/api/account/config/v1/gray_scale (the switch's fixed host, over the HTTPS front): the
//   analysis is on for a company and counter the stand-in serves (companies.json: qs_id, a
//   counter's wt_id), off for any other.
// - /account_analysis/permission, /sign, /unsign: each user's authorization of an account, granted
//   by the sign call with its day as the start time and revoked by the unsign call; the permission
//   answers it (support as the switch, agreement 1 once signed, isupload 1 once the account's
//   statements were uploaded).
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Privotec.Util.CryptoUtil;

namespace WebServer
{
    public class AccountAnalysisService
    {
        /// <summary>The key Flight.Sdk.Business.AccountAnalyze's client encrypts its uploads under.</summary>
        private const string CapitalKey = "CAPITAL_KEY_HERE";

        private readonly ConcurrentDictionary<string, JObject> _uploads = new ConcurrentDictionary<string, JObject>();
        private readonly ConcurrentDictionary<string, string[]> _authorizations = new ConcurrentDictionary<string, string[]>();

        /// <summary>The last upload kept for an account (its zjzh), or null.</summary>
        public JObject Upload(string account) => _uploads.TryGetValue(account, out JObject upload) ? upload : null;

        public object Answer(string path, string requestBody, Func<string, string> decrypt, string companies)
        {
            if (path == "/futgwapi/api/account/config/v1/gray_scale")
            {
                JObject asked = JObject.Parse(requestBody);
                return new { code = 0, msg = "success", data = new { option = Served(companies, (string)asked["company_id"], (string)asked["counter_id"]) } };
            }
            if (path == "/account_analysis/sign" || path == "/account_analysis/unsign" || path == "/account_analysis/permission")
            {
                JObject asked = JObject.Parse(requestBody);
                string account = decrypt((string)asked["account"]), user = decrypt((string)asked["userid"]) + "|" + account;
                switch (path)
                {
                    case "/account_analysis/sign":
                        _authorizations[user] = new[] { DateTime.Today.ToString("yyyyMMdd"), Guid.NewGuid().ToString("N") };
                        return new { code = 0, msg = "success", data = true };
                    case "/account_analysis/unsign":
                        _authorizations.TryRemove(user, out _);
                        return new { code = 0, msg = "success", data = true };
                    case "/account_analysis/permission":
                        bool signed = _authorizations.TryGetValue(user, out string[] granted);
                        var authorization = new
                        {
                            support = Served(companies, (string)asked["qsid"], (string)asked["wtid"]) ? 1 : 0, agreement = signed ? 1 : 0, jobid = signed ? granted[1] : null,
                            loadflag = new { isupload = _uploads.ContainsKey(account) ? 1 : 0 }, qsid = (string)asked["qsid"], starttime = signed ? granted[0] : null, endtime = DateTime.Today.ToString("yyyyMMdd"),
                        };
                        return new { code = 0, msg = "success", data = authorization };
                }
            }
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

        /// <summary>Whether a company (its qs_id) has the counter (its wt_id) in the stand-in's company list.</summary>
        private static bool Served(string companies, string qsid, string wtid) =>
            JArray.Parse(companies).Any(c => (string)c["qs_id"] == qsid && c["counter_list"].Any(counter => (string)counter["wt_id"] == wtid));
    }
}
