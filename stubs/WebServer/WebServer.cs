// Stand-in for the web services the terminal reaches over HTTP (the real ones can't be had); the
// program's URLs are pointed at it by workspace\HttpReplaceConfig.json. One loopback HTTP server
// answering from its data files (webdata/):
// - the broker companies (companies.json): their version (its MD5), the list AES-encrypted with
//   the key store's "futuresweb.key" as the company query reads it, the plain company list and
//   the broker list XML (qsname, qsid);
// - counter files (files/): file info with its MD5, then the file;
// - the code table (codes.txt, '|'-separated rows): one code, the whole table as a zip, and the
//   changes since a time (AddCode/DeleteCode record them; -104 before the table's time);
// - the operation switches (operation.json), the RSA key under which account fields are sent and
//   the first-upload date of an account, and the web cookies of a signed-in session.
// - the account-analysis upload and calculation status (AccountAnalysisService.cs), and the
//   settlement packages of its back panel and its switch over HTTPS (Https, SettlementPackageService.cs).
// - the conditional/stop-order risk agreement: status, sign and bind (RiskEvaluationService.cs).
// - the draw-line cloud: each user's lines, kept in memory (DrawLineCloudService.cs).
// - the varieties with their trading sessions (varieties.json): futures, options and spreads.
// - the paid services (Level-2, CME real-time) and the feature access (/api/User signs a passport
//   in for a bearer token, /api/AppAccess answers a feature's access): every product and feature
//   is unpaid and a free trial used; only a test's own SetEntitlement call grants one until a time.
// - the trade activities: the products a user holds (user_authorities: the entitlements by product
//   name), the activities joined (enter_state: the entitlements named ..._APP_ID) and the progress
//   reports posted (kept in ActivityReports).
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Privotec.Util;

namespace WebServer
{
    public class WebServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataDirectory;
        private readonly RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider(2048);
        private readonly List<string> _codes;
        private readonly List<Tuple<string, string, string>> _codeChanges = new List<Tuple<string, string, string>>();
        private readonly ConcurrentDictionary<string, string[]> _firstUploads = new ConcurrentDictionary<string, string[]>();
        private readonly string _codeTableTime = Stamp();
        private readonly ConcurrentDictionary<string, DateTime> _entitlements = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<string, string> _accessTokens = new ConcurrentDictionary<string, string>();

        /// <summary>A server on a loopback port (0: a free one) with the data files of <paramref name="dataDirectory"/>.</summary>
        public WebServer(int port = 0, string dataDirectory = null)
        {
            _dataDirectory = dataDirectory ?? Path.Combine(Path.GetDirectoryName(typeof(WebServer).Assembly.Location), "webdata");
            _codes = File.ReadAllLines(Path.Combine(_dataDirectory, "codes.txt"), Encoding.UTF8).Where(l => l.Trim().Length > 0).ToList();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            _ = ServeAsync();
        }

        public int Port { get; }

        public AccountAnalysisService AccountAnalysis { get; } = new AccountAnalysisService();

        public RiskEvaluationService RiskEvaluation { get; } = new RiskEvaluationService();

        public DrawLineCloudService DrawLineCloud { get; } = new DrawLineCloudService();

        /// <summary>The HTTPS front (started when first asked for, on <paramref name="port"/>, 0: a free one) serving the settlement packages and the analysis switch under <paramref name="hostName"/>'s certificate.</summary>
        public HttpsFront Https(string hostName, int port = 0)
        {
            lock (_listener)
                return _https ?? (_https = new HttpsFront(hostName, (path, body) => SettlementPackageService.Answer(_dataDirectory, path) ?? Analysis(path, body), port));
        }

        /// <summary>The account-analysis service's answer as JSON, or null when it has none.</summary>
        private byte[] Analysis(string path, string requestBody)
        {
            object analysis = AccountAnalysis.Answer(path, requestBody, Decrypt, File.ReadAllText(Path.Combine(_dataDirectory, "companies.json"), Encoding.UTF8));
            return analysis == null ? null : Json(analysis);
        }

        private HttpsFront _https;
        /// <summary>The activity progress reports posted, as their JSON bodies.</summary>
        public ConcurrentQueue<string> ActivityReports { get; } = new ConcurrentQueue<string>();

        /// <summary>Adds or replaces a row of the code table, as a change since now.</summary>
        public void AddCode(string row)
        {
            lock (_codes)
            {
                _codes.RemoveAll(r => Column(r, 14) == Column(row, 14) && Column(r, 3) == Column(row, 3));
                _codes.Add(row);
                _codeChanges.Add(Tuple.Create(Stamp(), "add", row));
            }
        }

        /// <summary>Deletes a code of a market (its number) from the code table, as a change since now.</summary>
        public void DeleteCode(string code, string marketNumber)
        {
            lock (_codes)
            {
                _codes.RemoveAll(r => Column(r, 14) == code && Column(r, 3) == marketNumber);
                _codeChanges.Add(Tuple.Create(Stamp(), "del", code + "|" + marketNumber));
            }
        }

        /// <summary>Grants a paid product (its sid) until <paramref name="until"/>; for tests only.</summary>
        public void SetEntitlement(string sid, DateTime until)
        {
            _entitlements[sid] = until;
        }

        public void Dispose()
        {
            _listener.Close();
            _https?.Dispose();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    byte[] body = Answer(context.Request, context.Response);
                    // each answer closes its connection: a client keeps no connection to a stand-in that is gone
                    context.Response.KeepAlive = false;
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    Console.Error.WriteLine(ex);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        /// <summary>Signs a passport (JSON, gzip, Base64) in: a new bearer token; 400 when it can't be read.</summary>
        private byte[] OperationLogin(string requestBody, HttpListenerResponse response)
        {
            JObject passport;
            try
            {
                using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(requestBody)), CompressionMode.Decompress))
                using (var reader = new StreamReader(gzip, Encoding.UTF8))
                    passport = JObject.Parse(reader.ReadToEnd());
            }
            catch (Exception)
            {
                response.StatusCode = 400;
                return Json(new { is_success = false });
            }
            string token = Guid.NewGuid().ToString("N");
            _accessTokens[token] = (string)passport["userid"] ?? string.Empty;
            return Json(new { access_token = token, token_type = "bearer", profile = new { user_group = "Default", sum_days = 0 } });
        }

        private static long UnixMilliseconds(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        private byte[] Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string requestBody = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            string companies = File.ReadAllText(Path.Combine(_dataDirectory, "companies.json"), Encoding.UTF8);
            response.ContentType = "application/json; charset=utf-8";
            switch (path)
            {
                case "/futures/company/version":
                    return Envelope("0", Md5Hex(Encoding.UTF8.GetBytes(companies)));
                case "/futures/company/detail":
                    if (!Kc9Router.TryResolve("futuresweb.key", out string key, out string error))
                        return Envelope("-1", null, error);
                    return Envelope("0", EncryptByAES(companies, key));
                case "/company/list":
                    return Envelope("0", JArray.Parse(companies).Select(c => new JObject { ["CompanyName"] = c["company_name"], ["Qsid"] = c["qs_id"] }));
                case "/futures/ctp_address.xml":
                    response.ContentType = "text/xml; charset=utf-8";
                    return Encoding.UTF8.GetBytes("<wlh_query_ctp>" + string.Concat(JArray.Parse(companies).Select(c =>
                        $"<item qsname=\"{WebUtility.HtmlEncode((string)c["company_name"])}\" qsid=\"{WebUtility.HtmlEncode((string)c["qs_id"])}\"/>")) + "</wlh_query_ctp>");
                case "/futures/varieties":
                    return Envelope("0", JObject.Parse(File.ReadAllText(Path.Combine(_dataDirectory, "varieties.json"), Encoding.UTF8)));
                case "/operation":
                    return Envelope("0", JArray.Parse(File.ReadAllText(Path.Combine(_dataDirectory, "operation.json"), Encoding.UTF8)));
                case "/code/query":
                    string wanted = ((string)JObject.Parse(requestBody)["spare_key"] ?? string.Empty).Split(';')[0].Split(',').Last();
                    lock (_codes)
                        return Json(new { Code = 0, Msg = "success", Data = new { data = _codes.Where(r => Column(r, 14) == wanted || Column(r, 9) == wanted).Take(1).ToList() } });
                case "/code/all":
                    return Json(new { Code = 0, Msg = "success", Data = new { UpdateTime = LatestCodeTime(), Url = $"http://127.0.0.1:{Port}/code/all.zip", FileName = "codes.txt" } });
                case "/code/all.zip":
                    response.ContentType = "application/zip";
                    return ZipCodes();
                case "/code/update":
                    string since = request.QueryString["time"] ?? string.Empty;
                    if (string.CompareOrdinal(since, _codeTableTime) < 0)
                        return Json(new { Code = -104, Msg = "the changes since " + since + " are not kept" });
                    lock (_codes)
                    {
                        var changes = _codeChanges.Where(c => string.CompareOrdinal(c.Item1, since) > 0).ToList();
                        return Json(new { Code = 0, Msg = "success", Data = new { Time = LatestCodeTime(), Add = changes.Where(c => c.Item2 == "add").Select(c => c.Item3), Del = changes.Where(c => c.Item2 == "del").Select(c => c.Item3) } });
                    }
                case "/level2/status":
                    var sids = WebUtility.UrlDecode(requestBody.Split('&').Where(f => f.StartsWith("sidList=")).Select(f => f.Substring(8)).FirstOrDefault() ?? string.Empty).Split(',');
                    return Json(new { code = 0, msg = "success", data = new { currentTimestamp = UnixMilliseconds(DateTime.UtcNow), products = sids.Where(_entitlements.ContainsKey).Select(s => new { sid = s, deadTimestamp = UnixMilliseconds(_entitlements[s]) }) } });
                case "/cme/history":
                    return Json(new { code = 0, msg = "success", data = true });
                case "/api/User":
                    return OperationLogin(requestBody, response);
                case "/api/AppAccess":
                    string bearer = (request.Headers["Authorization"] ?? string.Empty).Replace("bearer ", string.Empty);
                    if (!_accessTokens.ContainsKey(bearer))
                    {
                        response.StatusCode = 401;
                        return new byte[0];
                    }
                    string alias = request.QueryString["appAlias"] ?? string.Empty;
                    bool entitled = _entitlements.TryGetValue(alias, out DateTime until) && until > DateTime.UtcNow;
                    // AppAccessType: 0 no permission, 2 accessible.
                    return Json(new { is_success = true, AppAlias = alias, AccessTimes = 0, LimitHours = 0, FirstTime = DateTime.Today, AppAccessType = entitled ? 2 : 0, TipMessage = entitled ? string.Empty : "no permission" });
                case "/activity/user_authorities":
                    return Json(new { Code = "0", Msg = "success", Data = _entitlements.Where(e => e.Value > DateTime.UtcNow && !e.Key.EndsWith("_APP_ID")).Select(e => new { Product_Id = e.Key, Product_Name = e.Key, Expire_Time = UnixMilliseconds(e.Value) }) });
                case "/activity/enter_state":
                    return Json(new { Code = "0", Msg = "success", Data = _entitlements.Where(e => e.Value > DateTime.UtcNow && e.Key.EndsWith("_APP_ID")).Select(e => new { Activity_Id = e.Key, Activity_Name = e.Key, Enter_Time = DateTime.Today }) });
                case "/activity/upload_progress":
                    ActivityReports.Enqueue(requestBody);
                    return Json(new { Code = "0", Msg = "success" });
                case "/cookie":
                    return Cookie(request, response);
                case "/security/rsa/key":
                    var spki = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(DotNetUtilities.GetRsaPublicKey(_rsa));
                    return Json(new { code = 0, msg = "success", data = Convert.ToBase64String(spki.GetDerEncoded()) });
                case "/account/first_upload_date":
                    JObject upload = JObject.Parse(requestBody);
                    string account = Decrypt((string)upload["account"]);
                    string[] first = _firstUploads.GetOrAdd((string)upload["qsid"] + "|" + account, a => new[] { DateTime.Today.ToString("yyyy-MM-dd"), Guid.NewGuid().ToString("N") });
                    return Json(new { code = 0, msg = "success", data = new { start_date = first[0], fund_key = first[1] } });
            }
            if (path.StartsWith("/file/info/") || path.StartsWith("/file/download/"))
            {
                string fileKey = WebUtility.UrlDecode(path.Substring(path.LastIndexOf('/') + 1));
                string file = Path.Combine(_dataDirectory, "files", Path.GetFileName(fileKey));
                if (!File.Exists(file))
                {
                    response.StatusCode = path.StartsWith("/file/info/") ? 200 : 404;
                    return Envelope("-1", null, "no file " + fileKey);
                }
                byte[] bytes = File.ReadAllBytes(file);
                if (path.StartsWith("/file/download/"))
                {
                    response.ContentType = "application/octet-stream";
                    return bytes;
                }
                return Envelope("0", new { file_name = Path.GetFileName(file), file_md5 = Md5Hex(bytes), file_key = fileKey });
            }
            byte[] analysis = Analysis(path, requestBody);
            if (analysis != null)
                return analysis;
            object risk = RiskEvaluation.Answer(path, request.QueryString);
            if (risk != null)
                return Json(risk);
            object drawLine = DrawLineCloud.Answer(path, request.Cookies["userid"]?.Value, request.QueryString, requestBody);
            if (drawLine != null)
                return Json(drawLine);
            response.StatusCode = 404;
            return Envelope("-404", null, "no service " + path);
        }

        /// <summary>The web cookies of a session whose passport is still signed (signvalid yyyyMMddHH).</summary>
        private byte[] Cookie(HttpListenerRequest request, HttpListenerResponse response)
        {
            string userId = request.QueryString["userid"], sessionId = request.QueryString["sessionid"];
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(sessionId) ||
                !DateTime.TryParseExact(request.QueryString["signvalid"], "yyyyMMddHH", null, System.Globalization.DateTimeStyles.None, out DateTime signValid) || signValid < DateTime.Now)
                return Envelope("-1", null, "session not signed");
            response.Headers.Add(HttpResponseHeader.SetCookie, $"userid={userId}; path=/");
            response.Headers.Add(HttpResponseHeader.SetCookie, $"sessionid={sessionId}; path=/");
            return Envelope("0", null);
        }

        private byte[] ZipCodes()
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry("codes.txt").Open(), new UTF8Encoding(false)))
                {
                    lock (_codes)
                        writer.Write(string.Join("\n", _codes));
                }
                return stream.ToArray();
            }
        }

        private string LatestCodeTime()
        {
            lock (_codes)
                return _codeChanges.Count > 0 ? _codeChanges.Last().Item1 : _codeTableTime;
        }

        /// <summary>A field sent under the RSA key; a field that is not (the client sends it plain when it has no key) as it came.</summary>
        private string Decrypt(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(_rsa.Decrypt(Convert.FromBase64String(text), false));
            }
            catch (Exception)
            {
                return text;
            }
        }

        /// <summary>AES-ECB, PKCS7, the key's UTF-8 bytes padded with zeros to 16, 24 or 32 bytes; base64.</summary>
        private static string EncryptByAES(string text, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            Array.Resize(ref keyBytes, keyBytes.Length <= 16 ? 16 : keyBytes.Length <= 24 ? 24 : 32);
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = keyBytes;
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (var encryptor = aes.CreateEncryptor())
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        private static byte[] Envelope(string code, object data, string msg = "success") => Json(new { code, msg, data });

        private static byte[] Json(object value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));

        private static string Md5Hex(byte[] bytes)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2")));
        }

        private static string Column(string row, int index)
        {
            string[] columns = row.Split('|');
            return index < columns.Length ? columns[index] : string.Empty;
        }

        private static string Stamp()
        {
            Thread.Sleep(1);
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }
    }
}
