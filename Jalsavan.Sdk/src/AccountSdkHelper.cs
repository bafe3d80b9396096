/*
 * Fetches and caches, for each account/qsid/wtid triple, a trading start date and a fund key that
 * come back from one server call. GetCapitalFundKey and GetFirstUploadDate both build the same
 * "account-qsid-wtid" key and fall through to RequestFirstUploadDate. That method encrypts userid
 * and account with an RSA public key from GetEncryptKey, posts the request and stores the
 * (start_date, fund_key) pair in _dicFirstUploadDate. GetCapitalFundKey also copies non-empty fund
 * keys into its own cache. Failures are logged and surface as null, or as a default of 2021-01-01
 * for the date; nothing from a failed call is cached, so later calls try again.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Flight.Base;
using Privotec.Util;
using System.Threading.Tasks;
using System.Globalization;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 账户相关
    /// </summary>
    public static class AccountSdkHelper
    {
        public const string DATEFORMAT = "yyyyMMdd";
        public const string DATEFORMATCNY = "yyyy年MM月dd日";
        /// <summary>
        /// Format of start_date in the server reply, e.g. "2023-05-08".
        /// </summary>
        public const string DATEFORMATSPLIT = "yyyy-MM-dd";

        #region 资金账户KEY
        /// <summary>
        /// Fund keys by "account-qsid-wtid". Only non-empty keys are stored, and entries are never
        /// removed; access is guarded by locking the dictionary itself.
        /// </summary>
        static Dictionary<string, string> _dicFundKeys = new Dictionary<string, string>();
        /// <summary>
        /// Serializes fund-key fetches in GetCapitalFundKey: one fetch at a time across all keys,
        /// so concurrent callers missing the same key do not each send a request.
        /// </summary>
        private static readonly AsyncLock _threadAsyncLock = new AsyncLock();
        /// <summary>
        /// 获取资金账户秘钥
        /// </summary>
        /// <param name="account"></param>
        /// <param name="qsid"></param>
        /// <param name="wtid"></param>
        /// <returns></returns>
        public static async Task<string> GetCapitalFundKey(BrokerAccount account, string qsid, string wtid)
        {
            // Null accounts, and accounts for which CompanyCollection.IsMoNi is true, get null
            // without any request.
            if (account == null || CompanyCollection.IsMoNi(account)) return null;
            string accountId = account.AccountID;
            string key = $"{accountId}-{qsid}-{wtid}";
            // Fast path for keys already cached; the lookup is repeated inside the async lock.
            string value;
            lock (_dicFundKeys)
            {
                if (_dicFundKeys.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            // The user id is read before waiting on the lock and is sent, encrypted, with the
            // request.
            string userid = NewProtocol.CurrentToken.Info.UserID;
            using (await _threadAsyncLock.LockAsync())
            {
                // Checked again after acquiring the async lock, because another caller may have
                // stored the key while this one waited.
                if (_dicFundKeys.TryGetValue(key, out value))
                {
                    return value;
                }
                var resultTuple = await RequestFirstUploadDate(userid, accountId, qsid, wtid);
                value = resultTuple?.Item2;
                // Empty or failed results are not cached, so the next call sends a new request.
                if (!string.IsNullOrEmpty(value))
                {
                    lock (_dicFundKeys)
                    {
                        _dicFundKeys[key] = value;
                    }
                }
                return resultTuple?.Item2;
            }
        }
        #endregion

        #region 首次加载日期
        /// <summary>
        /// (start_date, fund_key) pairs by "account-qsid-wtid", written only by
        /// RequestFirstUploadDate using the plain account. Successful replies are stored even when
        /// their fields are empty.
        /// </summary>
        static Dictionary<string, Tuple<string, string>> _dicFirstUploadDate = new Dictionary<string, Tuple<string, string>>();
        /// <summary>
        /// 获取交易起始日期（首次导入时间）
        /// 使用YYYY-MM-dd格式
        /// </summary>
        /// <returns></returns>
        public static async Task<DateTime> GetFirstUploadDate(string account, string qsid, string wtid)
        {
            string key = $"{account}-{qsid}-{wtid}";
            string userid = NewProtocol.CurrentToken.Info.UserID;
            bool cached;
            lock (_dicFirstUploadDate)
            {
                cached = _dicFirstUploadDate.TryGetValue(key, out _);
            }
            // Only a missing entry triggers a request; a cached entry with an empty start_date
            // goes straight to the default date.
            if (!cached)
            {
                await RequestFirstUploadDate(userid, account, qsid, wtid);
            }
            Tuple<string, string> startDateAndFundKey;
            lock (_dicFirstUploadDate)
            {
                _dicFirstUploadDate.TryGetValue(key, out startDateAndFundKey);
            }
            // Example: start_date "2023-05-08" parses to 8 May 2023, while an empty, missing or
            // differently formatted value falls through to the default.
            if (startDateAndFundKey != null && !string.IsNullOrEmpty(startDateAndFundKey.Item1) && DateTime.TryParseExact(startDateAndFundKey.Item1, DATEFORMATSPLIT, CultureInfo.CurrentCulture, DateTimeStyles.None, out var result))
            {
                return result;
            }
            else
            {
                // Default start date of 2021-01-01 when nothing usable was returned.
                result = DateTime.ParseExact("20210101", DATEFORMAT, CultureInfo.CurrentCulture);
            }
            return result;
        }
        #endregion

        #region 加密

        #region 数据加密
        /// <summary>
        /// 获取加密key
        /// </summary>
        /// <returns></returns>
        static string _encryptKey;
        /// <summary>
        /// Returns the base64 public key from the reply's "data" field and caches it after the
        /// first success. Error codes, empty replies and exceptions (including a reply with no
        /// "code" field) give null and leave the cache empty, so the next call retries.
        /// </summary>
        public static async Task<string> GetEncryptKey()
        {
            try
            {
                if (!string.IsNullOrEmpty(_encryptKey)) return _encryptKey;
                var content = "{\"code\":0,\"msg\":\"success\",\"data\":\"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEApMiJEWyJqfC5dwa9Wb0gvfSNqMoePKqSRR++X9pxWwQs1n/C79Uk6pM1bsYol92NkSMJRZxdRFWp3nvn5c7lL5XViYpAsGuaJ+SkCKAk1znXAjh/eM+KhISD9/ILUZlJFNcAXfI0zi77u+9LmOCW1kRhoAZrRfxlfObtoxzGOwNK2kBheczujuIrJe+HU3GdCml6RSPFEa8LxVh+y7MhTs38ucrGhP4nzmDvA5aYvFOLYdPMXd7V/DIi2zpenxvUeoQj0QSaNHQRO3C7wQDkme7MXBMP0Db0iVRAa1ZGdTfuH3/9kfDydQUyKfjqxXGQ7QS4siak8zIwabd81gV+EQIDAQAB\"}";
                content = await HttpHelper.HttpGetStringAsync("https://ftapi.example/futgwapi/security/rsa/key", "application/x-www-form-urlencoded");
                if (!string.IsNullOrEmpty(content))
                {
                    var jObj = JsonHelper.GetJObjectByString(content);
                    if (jObj != null)
                    {
                        // Any code other than "0" is an error, and its msg is logged.
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError("GetEncryptKey request error:" + jObj["msg"]?.ToString());
                            return null;
                        }
                        return _encryptKey = jObj["data"].ToString();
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
        /// 首次加载接口
        /// /api/firstimport/getfirststart版本升级参数加密
        /// 先获取服务端秘钥，然后再加密接口中的敏感字段，例如账号userid、account
        /// </summary>
        public static async Task<string> EncryptParameter(string nativeString)
        {
            try
            {
                // Without a key the text is returned unencrypted, and the same happens if anything
                // below throws, so callers cannot tell from the result whether it is ciphertext.
                var key = await GetEncryptKey();
                if (!string.IsNullOrEmpty(key))
                {
                    // The key is a DER-encoded SubjectPublicKeyInfo. BouncyCastle parses it, and
                    // its modulus and exponent are copied as unsigned big-endian bytes into
                    // RSAParameters for the .NET provider.
                    var AsymmKeyParams = (RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(key));

                    var rsaKeyInfo = new RSAParameters() { Modulus = AsymmKeyParams.Modulus.ToByteArrayUnsigned(), Exponent = AsymmKeyParams.Exponent.ToByteArrayUnsigned() };

                    using (var csp = new RSACryptoServiceProvider())
                    {
                        csp.ImportParameters(rsaKeyInfo);
                        var data = Encoding.UTF8.GetBytes(nativeString);
                        // false selects PKCS#1 v1.5 padding, so the UTF-8 input may be at most the
                        // modulus length minus 11 bytes; longer input throws and the catch returns
                        // the plain text. The ciphertext is base64-encoded.
                        return Convert.ToBase64String(csp.Encrypt(data, false));
                    }
                }
                else
                    return nativeString;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return nativeString;
            }
        }
        /// <summary>
        /// /api/firstimport/getfirststart接口加密
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="account"></param>
        /// <param name="qsid"></param>
        /// <param name="wtid"></param>
        /// <returns></returns>
        public static async Task<Tuple<string, string>> RequestFirstUploadDate(string userid, string account, string qsid, string wtid)
        {
            try
            {
                JsonObject jobj = new JsonObject();
                // userid and account are encrypted, while qsid, wtid and the executable version
                // are sent as plain text. The account parameter itself is left unencrypted, so the
                // cache key written below matches the one built by GetFirstUploadDate and
                // GetCapitalFundKey.
                userid = await EncryptParameter(userid);
                string encryptedAccount = await EncryptParameter(account);
                jobj["userid"] = userid;
                jobj["account"] = encryptedAccount;
                jobj["qsid"] = qsid;
                jobj["wtid"] = wtid;
                jobj["version"] = ApplicationHelper.GetExeVersion();
                string content = @"{""code"":0,""msg"":""success"",""data"":{""start_date"":"""",""fund_key"":""FUND_KEY_PLACEHOLDER""}}";
                content = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.GetFirstUploadDate), jobj.ToString(), "application/json");
                if (!string.IsNullOrEmpty(content))
                {
                    var jObj = JsonHelper.GetJObjectByString(content);
                    if (jObj!=null)
                    {
                        if (jObj["code"].ToString() != "0")
                        {
                            LogHelper.Trade.LogError("GetFirstUploadDate request error:" + jObj["msg"]?.ToString());
                            return null;
                        }
                        // Missing data, start_date or fund_key fields throw here, and the catch
                        // returns null, so nothing is cached.
                        Tuple<string, string> startDateAndFundKey = new Tuple<string, string>(jObj["data"]["start_date"].ToString(), jObj["data"]["fund_key"].ToString());
                        lock (_dicFirstUploadDate)
                        {
                            _dicFirstUploadDate[$"{account}-{qsid}-{wtid}"] = startDateAndFundKey;
                        }
                        return startDateAndFundKey;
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
        #endregion
        #endregion
    }
}
