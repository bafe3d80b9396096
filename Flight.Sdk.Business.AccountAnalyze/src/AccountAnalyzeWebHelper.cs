/*
 * Wraps the account-analysis web calls: a gray-scale switch per company and counter, the agreement
 * sign status, signing and unsigning, polling of calculation status, encrypted upload of analysis
 * data, download of the Lua parser script, and analysis for simulated accounts. Two static
 * dictionaries cache the switch, keyed "qsid-wtid", and the sign status, keyed by account ID. Both
 * entries for an account are dropped when TradeCallerManager reports the trader removed. The
 * user-scoped POSTs for auth, sign, unsign and calculation status build their body through
 * GetRequestJsonParam. Most requests catch and log exceptions and return a failure value (false,
 * null, GetFail or -1) instead of throwing.
 */
using Flight.Base;
using Privotec.Util.CryptoUtil;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Flight.Sdk.Business;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.NewProtocol;
using Flight.TradeCenter;
using Flight.TradeCore;
using Privotec.Util;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// 账户分析相关网络请求
    /// </summary>
    public class AccountAnalyzeWebHelper
    {
        /// <summary>
        /// AES key passed to Cryptography.AESEncrypt in CompressAndEncrypt when the upload payload
        /// is encrypted.
        /// </summary>
        private const string CapitalKey = "CAPITAL_KEY_HERE";
        /// <summary>
        /// Only successfully parsed answers are stored here, so an error or timeout is retried on
        /// the next lookup. For example, company "10" and counter "3" give the key "10-3".
        /// </summary>
        static Dictionary<string, bool> _dicAccountAnalyzeSwitch = new Dictionary<string, bool>();//灰度开关状态 qsid-wtid
        /// <summary>
        /// Holds the agreement flag per account ID. GetUserAuth, AccountAnalyzeSign and
        /// AccountAnalyzeUnSign write it, and GetIsNeedSign reads it before making any request.
        /// </summary>
        static Dictionary<string, bool> _dicAccountSignStatus = new Dictionary<string, bool>();//签署状态
        /// <summary>
        /// Guards the check-then-request sequence in HandleAccountAnalyzeSwitch. Concurrent callers
        /// for the same key wait, and after the first request finishes they read the cached answer
        /// instead of making their own requests.
        /// </summary>
        static AsyncLock _locker = new AsyncLock();

        /// <summary>
        /// Runs once, on first use of the class, so the subscription exists before anything is
        /// cached.
        /// </summary>
        static AccountAnalyzeWebHelper()
        {
            TradeCallerManager.TraderChanged += OnTraderChanged;
        }

        private static void OnTraderChanged(BrokerAccount account, bool isAdd)
        {
            // Additions are ignored; entries for a new trader are filled lazily on first lookup.
            if (isAdd) return;

            var wtCounter = CompanyCollection.GetCounter(account);
            // Without both outer IDs no switch key can exist. This early return also skips the
            // sign-status removal below.
            if (string.IsNullOrEmpty(wtCounter.OutCompanyID) || string.IsNullOrEmpty(wtCounter.OutCounterID)) return;
            // Uses the same "qsid-wtid" format as the key built in HandleAccountAnalyzeSwitch, so
            // the cached switch entry is the one removed.
            var key = wtCounter.OutCompanyID + "-" + wtCounter.OutCounterID;
            if (_dicAccountAnalyzeSwitch.ContainsKey(key))
            {
                _dicAccountAnalyzeSwitch.Remove(key);
            }

            if (_dicAccountSignStatus.ContainsKey(account.AccountID))
            {
                _dicAccountSignStatus.Remove(account.AccountID);
            }
        }

        /// <summary>
        /// 处理账户分析灰度开关
        /// </summary>
        /// <param name="account"></param>
        /// <param name="needSwitch">默认是需要，没有则默认返回true</param>
        /// <returns></returns>
        public async static Task<bool> HandleAccountAnalyzeSwitch(BrokerAccount account = null, bool needSwitch = true) 
        {
            // needSwitch false answers true at once, without touching the cache or the network.
            if (!needSwitch) return true;

            // A null account falls back to the main trader's account. A missing counter passes
            // null IDs on, and the overload below answers those with false.
            if (account == null) account = TradeCallerManager.Main?.BrokerAccount;
            var wtCounter = CompanyCollection.GetCounter(account);
            return await HandleAccountAnalyzeSwitch(wtCounter?.OutCompanyID, wtCounter?.OutCounterID);
        }

        public async static Task<bool> HandleAccountAnalyzeSwitch(string qsid, string wtid)
        {
            try
            {
                // Checked before taking the lock, so missing IDs never cause a request or a cache
                // entry.
                if (string.IsNullOrEmpty(qsid) || string.IsNullOrEmpty(wtid)) return false;
                //其实做一次订阅处理就可以，但是高频切换模拟账户很容易重复请求，定制模拟账户上找不到很低本原因，索性上面做一次，我这里做也兼容下
                using (await _locker.LockAsync())
                {
                    var key = qsid + "-" + wtid;
                    // A cached false is returned just like a cached true; only removing the trader
                    // clears it.
                    if (_dicAccountAnalyzeSwitch.ContainsKey(key))
                    {
                        return _dicAccountAnalyzeSwitch[key];
                    }

                    var jobj = new JObject();
                    jobj["company_id"] = qsid;
                    jobj["counter_id"] = wtid;
                    jobj["platform"] = "pc";
                    string result = "{\"code\":0,\"msg\":\"success\",\"data\":{\"option\":true}}";

                    // POSTs company, counter and platform as JSON with a timeout argument of 4000.
                    // A non-"0" code returns false without caching.
                    result = await HttpHelper.HttpPostStringAsync("https://futures-api.example/futgwapi/api/account/config/v1/gray_scale", jobj.ToString(), "application/json", 4000);
                    if (!string.IsNullOrEmpty(result))
                    {
                        var jObj = JsonHelper.GetJObjectByString(result);
                        if (jObj != null)
                        {
                            if (jObj["code"].ToString() != "0")
                            {
                                LogHelper.Trade.LogError($"AccountAnalyzeSwitch request error:{jObj["msg"]?.ToString()}");
                                return false;
                            }

                            // data.option must parse as a bool, e.g. "True" or "false", to be
                            // cached. A missing option gives null, and the call falls through to
                            // an uncached false. A missing data object throws and is turned into
                            // false by the catch.
                            if (bool.TryParse(jObj["data"]["option"]?.ToString(), out var option))
                            {
                                _dicAccountAnalyzeSwitch[key] = option;

                                return option;
                            }
                        }
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 账户中台查询签署状态
        /// </summary>
        public async static Task<bool> GetIsNeedSign(BrokerAccount account, string qsid, string wtid)
        {
            //模拟账号不查
            if (CompanyCollection.IsMoNi(account))
            {
                //模拟账号不允许查询签署状态
                return false; 
            }
            else
            {
                // For live accounts the cached flag wins. Only when it is absent is the service
                // queried, and GetUserAuth caches the answer it gets.
                var userid = CurrentToken.Info.UserID;
                //优先从被动订阅中取，redis为主
                if (!_dicAccountSignStatus.TryGetValue(account.AccountID, out var isSign))
                {
                    var auth = await GetUserAuth(userid, account.AccountID, qsid, wtid);
                    if (auth == null)
                    {
                        //未查询到说明请求失败，不处理
                        return false;
                    }
                    isSign = auth.agreement == 1;
                }

                var agreementSetting = AccountAnalyzeConfig.Instance.GetValue("Agreement");
                // Returns true, meaning signing is needed, unless the account has signed and the
                // Agreement setting is exactly "true". For example, a signed account with the
                // setting "false" or unset still gets true.
                if (!isSign || agreementSetting != "true")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 查询用户是否授权
        /// </summary>
        /// <returns></returns>
        public async static Task<AccountAuth> GetUserAuth(string userid, string account, string qsid, string wtid)
        {
            try
            {
                // The body carries the encrypted user and account IDs, qsid, wtid and the exe
                // version.
                var jobj = await GetRequestJsonParam(userid, account, qsid, wtid);
                string result = "{\"code\":0,\"msg\":\"success\",\"data\":{\"support\":1,\"agreement\":0,\"jobid\":\"0653865692a24950b1d7d0ebbda2809d\",\"loadflag\":{\"isupload\":1,\"bigdata\":null},\"qsid\":523,\"starttime\":\"20181201\",\"endtime\":\"20221028\"}}";

                result = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.QueryUserAuth), jobj.ToString(), "application/json", 4000);
                if (!string.IsNullOrEmpty(result))
                {
                    var jObj = JsonHelper.GetJObjectByString(result);
                    if (jObj != null)
                    {
                        // A non-"0" code logs all four identifiers and returns null, which
                        // GetIsNeedSign treats as a failed request and answers false.
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError($"GetUserAuth request error:{jObj["msg"]?.ToString()} userid:{userid} account:{account} qsid:{qsid} wtid:{wtid}");
                            return null;
                        }

                        // The data object becomes AccountAuth. Its agreement value 1 is cached as
                        // signed, and any other value as unsigned, so later GetIsNeedSign calls
                        // skip the request.
                        var auth = JsonHelper.DeserializeObjectByString<AccountAuth>(jObj["data"]?.ToString(), false);
                        if (account != null)
                        {
                            _dicAccountSignStatus[account] = auth.agreement == 1;
                        }
                        return auth;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 请求签订
        /// </summary>
        public async static Task AccountAnalyzeSign(string userid, string account, string qsid, string wtid)
        {
            try
            {
                var jobj = await GetRequestJsonParam(userid, account, qsid, wtid);
                string result = "{\"code\":0,\"msg\":\"success\",\"data\":true}";

                result = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.AccountAnalyzeSign), jobj.ToString(), "application/json", 4000);
                if (!string.IsNullOrEmpty(result))
                {
                    var jObj = JsonHelper.GetJObjectByString(result);
                    if (jObj != null)
                    {
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError($"AccountAnalyzeSign request error:{jObj["msg"]?.ToString()}");
                            return;
                        }

                        // The account is marked signed only after a "0" code. Any failure leaves
                        // the cache as it was, and the caller is not told either way.
                        _dicAccountSignStatus[account] = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 请求取消签订
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async static Task AccountAnalyzeUnSign(string userid, string account, string qsid, string wtid)
        {
            try
            {
                var jobj = await GetRequestJsonParam(userid, account, qsid, wtid);
                string result = "{\"code\":0,\"msg\":\"success\",\"data\":true}";

                result = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.AccountAnalyzeUnSign), jobj.ToString(), "application/json", 4000);
                if (!string.IsNullOrEmpty(result))
                {
                    var jObj = JsonHelper.GetJObjectByString(result);
                    if (jObj != null)
                    {
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError($"AccountAnalyzeUnSign request error:{jObj["msg"]?.ToString()}");
                            return;
                        }

                        // Mirrors AccountAnalyzeSign: a "0" code caches false, so GetIsNeedSign
                        // then returns true for this account without a request.
                        _dicAccountSignStatus[account] = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 获取计算状态，请求计算是弹出Loading遮罩，需要持续监听进度，当计算完成后更新计算时间，取消loading等
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        public async static Task<CalculateStatus> GetCalculateStatus(string userid, string account, string qsid, string wtid)
        {
            try
            {
                var jobj = await GetRequestJsonParam(userid, account, qsid, wtid);
                string result = "{\"code\":0,\"msg\":\"success\",\"data\":{\"status\":\"0.0\",\"time\":\"1.666922529019E12\",\"step_name\":\"计算完成\",\"err_code\":\"0.0\",\"err_message\":\"jobId不存在\"}}";

                result = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.GetCalculateStatus), jobj.ToString(), "application/json", 4000);
                if (!string.IsNullOrEmpty(result))
                {
                    var jObj = JsonHelper.GetJObjectByString(result);
                    if (jObj != null)
                    {
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError($"GetCalculateStatus request error:{jObj["msg"]?.ToString()}");
                            return CalculateStatus.GetFail;
                        }

                        // The status arrives as numeric text such as "0.0" or "1.0", hence the
                        // double parse. 0 maps to Calculating and 1 to CalcOver. Any other number,
                        // and any non-numeric text, ends in GetFail.
                        var status = jObj["data"]["status"].ToString();
                        if (!string.IsNullOrEmpty(status))
                        {
                            if (double.TryParse(status, out var value))
                            {
                                if (value == 0) return CalculateStatus.Calculating;
                                else if (value == 1) return CalculateStatus.CalcOver;
                                else return CalculateStatus.GetFail;
                            }
                        }
                    }
                }

                return CalculateStatus.GetFail;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return CalculateStatus.GetFail;
            }
        }

        /// <summary>
        /// 上传到中央数据库
        /// </summary>
        /// <param name="jObj"></param>
        public async static Task<bool> UploadToCapital(string userid, string account, string qsid,string wtid, JObject jObj)
        {
            try
            {
                // Sent as a key/value dictionary through PostStringAsync instead of the JSON body
                // from GetRequestJsonParam, so userid and account are not passed through
                // EncryptParameter here.
                var dic = new Dictionary<string, string>();
                dic["userid"] = userid;
                dic["zjzh"] = account;
                dic["qsid"] = qsid;
                dic["wtid"] = wtid;
                dic["terminal"] = "10";
                dic["enversion"] = "version_futures_1";
                dic["snappy"] = "1";
                // wtdata carries the analysis JSON after CompressAndEncrypt, alongside snappy=1,
                // since that method compresses with Snappy.
                dic["wtdata"] = CompressAndEncrypt(jObj.ToString());
                dic["ret_encode_type"] = "json";
                // A new GUID in "D" format (hyphenated, 36 characters) is generated for each
                // upload.
                dic["jobid"] = Guid.NewGuid().ToString("D");
                string result = "{\"ret_code\":0,\"ret_msg\":\"success\"}";
                LogHelper.Trade.LogWhenInnerUser($"UploadToCapital params: {JsonHelper.SerializeObjectByModel(dic)}"); 
                result = await HttpHelper.PostStringAsync(HttpManager.GetReplaceUrl(UrlType.UploadToCapital), dic);
                if (!string.IsNullOrEmpty(result))
                {
                    var responseObj = JsonHelper.GetJObjectByString(result);
                    if (responseObj != null)
                    {
                        // This endpoint answers with ret_code and ret_msg instead of the code and
                        // msg the other endpoints use. Only "0" counts as success.
                        if (responseObj["ret_code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError($"UploadToCapital error:{responseObj["ret_msg"]?.ToString()}");
                            return false;
                        }

                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 压缩加密账户分析数据
        /// </summary>
        /// <param name="nativeString"></param>
        /// <returns></returns>
        private static string CompressAndEncrypt(string nativeString)
        {
            // Null or empty input returns an empty string, skipping compression and encryption.
            if (string.IsNullOrEmpty(nativeString))
            {
                return string.Empty;
            }

            // 去除换行符 回车和空格
            nativeString = Regex.Replace(nativeString, @"[\r\n ]", ""); 

            // 先utf8 url encode
            nativeString = Cryptography.UrlEncode(nativeString); 
            // The steps run in order: URL-encode, UTF-8 bytes, Snappy compress, Base64, AES
            // encrypt, URL-encode. Undoing the result means reversing each step in the opposite
            // order.
            var plainTextBytes = Encoding.UTF8.GetBytes(nativeString); 
            // 压缩
            var compressedBase64Str = Convert.ToBase64String(Snappy.Snappy.Compress(plainTextBytes));
            // The cipher text is URL-encoded so that it can travel as a single field value in the
            // upload dictionary.
            return Cryptography.UrlEncode(Cryptography.AESEncrypt(CapitalKey, compressedBase64Str, "0000000000000000", false));
        }

        /// <summary>
        /// 下载lua解析器脚本-保存到本地-返回本地路径
        /// </summary>
        /// <returns>本地lua路径</returns>
        public async static Task<string> GetLuaScriptPath()
        {
            string luaDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "LuaScript");

            bool needUpdate = true;
            var configLuaVersion = AccountAnalyzeConfig.Instance.GetValue("LuaVersion");
            int remoteVersion = -1;
            // The remote version is fetched only when a numeric LuaVersion is stored; otherwise
            // remoteVersion stays -1 and the script is downloaded.
            if (Int32.TryParse(configLuaVersion, out int localVersion)) 
            {
                remoteVersion = await GetLuaScriptVersion();
                // The update is skipped only when both versions are known and equal. For example,
                // local 3 and remote 3 skip it, while local 3 with remote -1 (lookup failed) still
                // downloads.
                if (localVersion != -1 && remoteVersion != -1 && localVersion == remoteVersion)//不用更新
                {
                    needUpdate = false;
                }
            }
            
            if (needUpdate) 
            {
                string tarFileName = "ParseData.tar.gz";
                if (!Directory.Exists(luaDir))
                {
                    Directory.CreateDirectory(luaDir);
                }

                string filePath = Path.Combine(luaDir, tarFileName);
                // Requests the archive with the remote version as the mark parameter and a timeout
                // argument of 4000.
                byte[] byteLuaArr = await HttpHelper.HttpByteArrayAsync(string.Format("https://futures-api.example/futgwapi/api/account/v1/account/script/download?key=futures_account_strategy_lua&mark={0}", remoteVersion), null, "application/x-www-form-urlencoded", 4000, 1);
                // A rejected download leaves any previously extracted script where it is, and the
                // same path is still returned.
                if (ValidLuaDownload(byteLuaArr)) 
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    using (var writer = new FileStream(filePath, FileMode.Create))
                    {
                        writer.Write(byteLuaArr, 0, byteLuaArr.Length); 
                    }

                    if (File.Exists(filePath))
                    {
                        // Extraction runs in two steps: the gzip becomes a tar, and the tar is
                        // unpacked into luaDir. The returned path assumes the archive holds
                        // ParseData/parse.lua.
                        var unTarGzPath = ZipHelper.ExtractGZip(filePath, luaDir);
                        if (unTarGzPath != null)
                        {
                            var unTarPath = ZipHelper.ExtractTar(unTarGzPath, luaDir);
                        }
                    }
                }
            }

            var final = Path.Combine(luaDir, "ParseData", "parse.lua");
            // The new version is recorded only after a download attempt with a known remote
            // version, and only when parse.lua exists afterwards.
            if (needUpdate && remoteVersion != -1 && File.Exists(final)) 
            {
                AccountAnalyzeConfig.Instance.SetValue("LuaVersion", remoteVersion.ToString());
            }
            
            // Returned whether or not the file exists, so callers need to check for it.
            return final;
        }

        /// <summary>
        /// 验证下载字节
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static bool ValidLuaDownload(byte[] bytes)
        {
            try
            {
                // Only a null array or one shorter than 1000 bytes fails; the content itself is
                // not inspected.
                if (bytes == null || bytes.Length < 1000) return false;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return false; 
            }
        }

        /// <summary>
        /// 获取lua解析器脚本版本
        /// </summary>
        /// <returns></returns>
        private async static Task<int> GetLuaScriptVersion()
        {
            try
            {
                string result = "{\"code\":0,\"msg\":\"success\",\"data\":\"3\"}";
                result = await HttpHelper.GetStringAsync("https://futures-api.example/futgwapi/api/account/config/v1/lua_version", "application/x-www-form-urlencoded");
                if (!string.IsNullOrEmpty(result))
                {
                    var jObj = JsonHelper.GetJObjectByString(result);
                    if (jObj != null)
                    {
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError($"AccountAnalyzeSwitch request error:{jObj["msg"]?.ToString()}");
                            return -1;
                        }

                        
                        // data must be integer text. A non-"0" code, unparsable data or an
                        // exception gives -1, which GetLuaScriptPath treats as unknown.
                        if (Int32.TryParse(jObj["data"].ToString(), out int version))
                        {
                            return version;
                        }
                    }
                }

                return -1;
            }
            catch (Exception ex) 
            {
                LogHelper.Trade.LogError(ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Builds the JSON body for the user-scoped POSTs. userid and account first go through
        /// AccountSdkHelper.EncryptParameter, qsid and wtid are added only when non-empty, and the
        /// exe version is always included.
        /// </summary>
        private async static Task<JObject> GetRequestJsonParam(string userid, string account, string qsid = null, string wtid = null)
        {
            var jobj = new JObject();

            userid = await AccountSdkHelper.EncryptParameter(userid);
            account = await AccountSdkHelper.EncryptParameter(account);

            jobj["userid"] = userid;
            jobj["account"] = account;
            if (!string.IsNullOrEmpty(qsid))
            {
                jobj["qsid"] = qsid;
            }
            if (!string.IsNullOrEmpty(wtid))
            {
                jobj["wtid"] = wtid;
            }
            jobj["version"] = ApplicationHelper.GetExeVersion();

            return jobj;
        }

        /// <summary>
        /// 获取模拟下载等计算相关数据
        /// </summary>
        public async static Task<string> StartMoniAnalysis(string account)
        {
            try
            {
                string result = "{\"code\":0,\"msg\":\"success\",\"data\":{\"result\":false,\"timestamp\":\"1676965329\"}}";

                result = await HttpHelper.GetStringAsync("https://futures-api.example/futgwapi/api/simulation/v1/accountAnalysis/analysis?account=" + account + "&timestamp", "application/x-www-form-urlencoded");
                                                                  
                if (!string.IsNullOrEmpty(result))
                {
                    var jObj = JsonHelper.GetJObjectByString(result);
                    if (jObj != null)
                    {
                        // A non-"0" code is only logged; the data timestamp is still returned. A
                        // missing data object throws and yields null through the catch.
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError($"StartMoniAnalysis request error:{jObj["msg"]?.ToString()}");
                        }

                        // This timestamp is what GetMoniAnalysisStatus takes to poll the run just
                        // started.
                        return jObj["data"]["timestamp"].ToString();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "AccountAnalyzeWebHelper.StartMoniAnalysis", ex.ToString() ?? "");
                return null;
            }
        }

        /// <summary>
        /// 获取账户分析状态
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async static Task<CalculateStatus> GetMoniAnalysisStatus(string account, string timestamp)
        {
            try
            {
                string result = "{\"code\":0,\"msg\":\"success\",\"data\":\"2\"}";
                result = await HttpHelper.GetStringAsync("https://futures-api.example/futgwapi/api/simulation/v1/accountAnalysis/getAnalysisStatus?account=" + account + "&timestamp=" + timestamp, "application/x-www-form-urlencoded");

                // Stays GetFail when the body is empty or not JSON.
                CalculateStatus status = CalculateStatus.GetFail;
                if (!string.IsNullOrEmpty(result))
                {
                    var jObj = JsonHelper.GetJObjectByString(result);
                    if (jObj != null)
                    {
                        // As in StartMoniAnalysis, a non-"0" code is only logged and the data
                        // value is still mapped.
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError($"GetMoniAnalysisStatus request error:{jObj["msg"]?.ToString()}");
                        }

                        var statusCode = jObj["data"].ToString();
                        // Here "0" means failure, "1" means finished, and any other value, e.g.
                        // "2", means still calculating. This differs from GetCalculateStatus,
                        // where 0 means calculating.
                        switch (statusCode)
                        {
                            case "0":
                                status = CalculateStatus.GetFail;
                                break;
                            case "1":
                                status = CalculateStatus.CalcOver;
                                break;
                            default:
                                status = CalculateStatus.Calculating;
                                break;
                        }
                    }
                }

                return status;
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "AccountAnalyzeWebHelper.GetMoniAnalysisStatus", ex.ToString() ?? "");
                return CalculateStatus.GetFail;
            }
        }
    }
}
