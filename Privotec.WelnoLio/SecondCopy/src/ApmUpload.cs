/*
 * Reports client errors and business events to a remote APM endpoint. Each public entry point
 * builds one ApmDataModel record and wraps it in a single-element ApmUploadModel list tagged with
 * an index name. That list is serialized to JSON, gzipped, Base64-encoded and POSTed as the
 * request body. Exception reports are deduplicated by a prefix of their text held in a static set;
 * business reports are not. The user id comes from HappData or, when that is empty, from a
 * users.ini file beside the assembly.
 */
using System.IO;
using System.Net.Http;
using System.Collections.Generic;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Privotec.WelnoLio
{
    #region ApmDataModel
    /// <summary>
    /// Outer envelope: index selects the target index and msg holds the records. Property names are
    /// serialized exactly as declared, so they are the JSON keys.
    /// </summary>
    public class ApmUploadModel
    {
        public string index { get; set; }
        public List<ApmDataModel> msg { get; set; }
    }
    /// <summary>
    /// logtime is never set in this file, so it is sent as null.
    /// </summary>
    public class ApmDataModel
    {
        public string app_id { get; set; }
        public string business { get; set; }
        public string subname { get; set; }
        public string errorMsg { get; set; }
        public string callstackHead { get; set; }
        public string version { get; set; }
        public string computerName { get; set; }
        public string userId { get; set; }
        public string logtime { get; set; }
    }
    #endregion

    public class ApmUpload
    {
        /// <summary>
        /// Exception heads already reported. Entries are only ever added, so each distinct head is
        /// sent at most once per process.
        /// </summary>
        static HashSet<string> _errors = new HashSet<string>();
        const string APP_ID = "welnolio";
        const string ELK_BUSINESS_INDEX = "apm-client-error-pc-bussiness-json";
        const string ELK_EXCEPTION_INDEX = "apm-client-error-pc-exception-json";
        const string APM_UPLOAD_URL = "http://apm.example/apm/v1/pc_msg_receiver";
        const string SRECONFIG_DIR = "SreConfig";
        const string USERS_INI = "users.ini";

        public static void ApmAddException(string business, string subname, Exception ex)
        {
            var exStr = ex.ToString();
            // The key is the first 190 characters: a 500-character trace keys on characters 0–189,
            // while a 120-character one keys on its whole text.
            var exHead = exStr.Length < 190 ? exStr : exStr.Substring(0, 190);
            if (_errors.Contains(exHead)) return;
            _errors.Add(exHead);
            // The full text goes into errorMsg and the 190-character prefix into callstackHead.
            UploadToApm(ELK_EXCEPTION_INDEX, business, subname, ex.ToString(), exHead);
        }
        public static void ApmAddBusiness(string business, string subname, string data)
        {
            UploadToApm(ELK_BUSINESS_INDEX, business, subname, data);
        }
        public static void ApmAddBusiness(string business, string subname, Exception ex)
        {
            // Sends the whole exception text with an empty callstackHead and no deduplication.
            UploadToApm(ELK_BUSINESS_INDEX, business, subname, ex.ToString());
        }



        /// <summary>
        /// Any failure here, including network errors, is logged and not rethrown.
        /// </summary>
        private static async Task UploadToApm(string elkIndex, string business, string subname, string errorMsg = "", string callstackHead = "")
        {
            try
            {
                var httpClient = HttpClientManager.Instance.MakeClient(new Uri(APM_UPLOAD_URL));
                var dataMsgs = new List<ApmDataModel>();
                // userId falls back to the ini file only when HappData.UserId is null or empty.
                ApmDataModel msg = new()
                {
                    app_id = APP_ID,
                    business = business,
                    subname = subname,
                    errorMsg = errorMsg,
                    callstackHead = callstackHead,
                    version = HappData.HappVersion,
                    computerName = Environment.MachineName,
                    userId = string.IsNullOrEmpty(HappData.UserId) ? GetConfigUserId() : HappData.UserId
                };
                dataMsgs.Add(msg);
                var data = new List<ApmUploadModel>();
                ApmUploadModel uploadData = new ApmUploadModel
                {
                    index = elkIndex,
                    msg = dataMsgs
                };
                data.Add(uploadData);
                // UnsafeRelaxedJsonEscaping leaves non-ASCII text in messages unescaped.
                JsonSerializerOptions jsonOption = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    NumberHandling = JsonNumberHandling.AllowReadingFromString,
                    ReadCommentHandling = JsonCommentHandling.Skip,
                    AllowTrailingCommas = true,
                    IncludeFields = true,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                // The body is Base64 text of the gzip bytes, not raw JSON.
                var content = new StringContent(GZipCompressString(JsonSerializer.Serialize(data, jsonOption)));
                await httpClient.PostAsync(APM_UPLOAD_URL, content);
            }
            catch (Exception ex)
            {
                Logger.LogError($"UploadToApm Exception:{ex}");
            }
        }
        private static string GZipCompressString(string rawString)
        {
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                // Null or empty input yields an empty body.
                return "";
            }
            else
            {
                var rawBytes = System.Text.Encoding.UTF8.GetBytes(rawString.ToString());
                using (var memoryStream = new MemoryStream())
                {
                    // With leaveOpen set to true, memoryStream stays usable after the gzip stream
                    // is disposed. Disposal writes the final compressed block, so ToArray must
                    // come after this using block.
                    using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                    {
                        gzipStream.Write(rawBytes, 0, rawBytes.Length);
                    }
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }
        /// <summary>
        /// Returns null when the file is missing, no line matches or reading throws. The first
        /// matching line wins.
        /// </summary>
        private static string? GetConfigUserId()
        {
            try
            {
                string iniPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, SRECONFIG_DIR, USERS_INI);
                if (!File.Exists(iniPath))
                    return null;
                foreach (var line in File.ReadLines(iniPath))
                {
                    string[] parts = line.Split('=');
                    // For example, "last_userid=abc" returns "abc". The line is split on every
                    // '=', so a value containing '=' is cut at that character.
                    if (parts.Length >= 2 && parts[0] == "last_userid")
                        return parts[1];
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
