/*
 * Fetches futures reference data over HTTP and falls back to the SQLite backup in
 * FuturesDataBackupManager when a response is missing or its code is not "0". Each response that
 * passes the check is written back to the backup, in the column named by its FuturesDataType, so
 * the backup holds the last good raw response, envelope included. Typed readers then take the
 * envelope's "data" field and deserialize it. The company list is also AES-decrypted, with a key
 * resolved under "futuresweb.key". Errors are logged and come back as null or default instead of
 * exceptions.
 */
using Google.Protobuf.WellKnownTypes;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalsavan.Sdk.FuturePro
{
    public static class FuturesWebDataHelper
    {
        public static async Task<List<ServerCompany>> GetFuturesCompaniesAsync(string url, bool isGetFromWebFirst, string remoteVersion)
        {
            try
            {
                string response = null;
                bool isFromWeb = false;
                // With isGetFromWebFirst false, a valid cached copy means no web call: if the
                // cache holds a code-0 response, no request is made and isFromWeb stays false.
                if (!isGetFromWebFirst)
                {
                    response = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.COMPANIESDETAIL.ToString());
                }
                if (isGetFromWebFirst || !ValidFuturesResponse(response))
                {
                    response = await GetFuturesDataFromWebAsync(url).ConfigureAwait(false);
                    isFromWeb = true;
                }

                // Reached when a web response fails the check. The cache is read once more as a
                // last resort; if the cache was already tried and was invalid, this read fails
                // again and null is returned.
                if (!ValidFuturesResponse(response))
                {
                    APMLogger.AddErrorLog("FuturesWebRequestFailed", FuturesDataType.COMPANIESDETAIL.ToString(), "", new string[] { FuturesDataType.COMPANIESDETAIL.GetDescription() ?? "" });
                    response = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.COMPANIESDETAIL.ToString());
                    if (!ValidFuturesResponse(response))
                    {
                        LogHelper.Trade.LogError($"GetFuturesDataAsync:Get COMPANIESDETAIL cache failed");
                        return null;
                    }
                    LogHelper.Trade.LogInfo($"GetFuturesDataAsync:Get COMPANIESDETAIL cache success");
                }
                else
                {
                    // 更新本地缓存
                    await FuturesDataBackupManager.Instance.UpdateDataAsync(FuturesDataType.COMPANIESDETAIL.ToString(), response);
                    // A valid response is written back even when it came from the cache. The
                    // version is stored only for a web response, so it stays paired with the list
                    // just saved.
                    if (isFromWeb)
                        await FuturesDataBackupManager.Instance.UpdateDataAsync(FuturesDataType.COMPANYVERSION.ToString(), remoteVersion);
                }
                // The cache stores the raw response, so the web and cache paths carry the same
                // encrypted data field and share the decryption below.
                var data = JsonHelper.GetJObjectByString(response)["data"]?.ToString();

                // Without the key nothing is decrypted and null is returned, even though the
                // response has already been written to the cache.
                if (!Kc9Router.TryResolve("futuresweb.key", out var key, out var error))
                {
                    LogHelper.Trade.LogError($"{nameof(GetFuturesCompaniesAsync)} can not resolve key,error: {error}");
                    return null;
                }

                data = Privotec.Util.CryptoUtil.Cryptography.DecryptByAES(data, key);
                return Privotec.Util.JsonParser.Instanse.DeserializeToStr<List<ServerCompany>>(data);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, $"FuturesWebDataHelper.GetFuturesDataAsync.{FuturesDataType.COMPANIESDETAIL}", $"{ex}");
                return null;
            }
        }

        /// <summary>
        /// Same web-first flow with cache fallback and write-back as GetFuturesCompaniesAsync, but
        /// with no decryption and no version update; failures return default(T).
        /// </summary>
        public static async Task<T> GetFuturesDataAsync<T>(string url, FuturesDataType dataType, bool isGetFromWebFirst = true)
        {
            try
            {
                string response = null;
                if (!isGetFromWebFirst)
                {
                    response = await FuturesDataBackupManager.Instance.QueryAsync(dataType.ToString());
                }
                if (isGetFromWebFirst || !ValidFuturesResponse(response, FuturesDataType.COMPANIESDETAIL))
                {
                    response = await GetFuturesDataFromWebAsync(url).ConfigureAwait(false);
                }
                if (!ValidFuturesResponse(response, FuturesDataType.COMPANIESDETAIL))
                {
                    APMLogger.AddErrorLog("FuturesWebRequestFailed", dataType.ToString(), "", new string[] { dataType.GetDescription() ?? "" });
                    response = await FuturesDataBackupManager.Instance.QueryAsync(dataType.ToString());
                    if (!ValidFuturesResponse(response, FuturesDataType.COMPANIESDETAIL))
                    {
                        LogHelper.Trade.LogError($"GetFuturesDataAsync:Get {dataType} cache failed");
                        return default;
                    }
                    LogHelper.Trade.LogInfo($"GetFuturesDataAsync:Get {dataType} cache success");
                }
                else
                {
                    await FuturesDataBackupManager.Instance.UpdateDataAsync(dataType.ToString(), response);
                }
                // A response without a data field gives null here, which goes to the deserializer
                // as it is.
                var data = JsonHelper.GetJObjectByString(response)["data"]?.ToString();
                return Privotec.Util.JsonParser.Instanse.DeserializeToStr<T>(data);
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, $"FuturesWebDataHelper.GetFuturesDataAsync.{dataType}", $"{ex}");
                return default;
            }
        }

        /// <summary>
        /// Reads only from the backup, never the web, and decrypts only for COMPANIESDETAIL,
        /// matching how GetFuturesCompaniesAsync treats that column. It has no try/catch, so
        /// exceptions reach the caller.
        /// </summary>
        private static async Task<T> GetFuturesDataAsyncDebugMode<T>(FuturesDataType dataType)
        {
            var response = await FuturesDataBackupManager.Instance.QueryAsync(dataType.ToString());
            if (!ValidFuturesResponse(response, FuturesDataType.COMPANIESDETAIL))
            {
                return default;
            }
            var data = JsonHelper.GetJObjectByString(response)["data"]?.ToString();
            if (dataType == FuturesDataType.COMPANIESDETAIL)
            {
                if (!Kc9Router.TryResolve("futuresweb.key", out var key, out var error))
                {
                    LogHelper.Trade.LogError($"{nameof(GetFuturesDataAsyncDebugMode)} can not resolve key,error: {error}");
                    return default;
                }

                data = Privotec.Util.CryptoUtil.Cryptography.DecryptByAES(data, key);
            }
            return Privotec.Util.JsonParser.Instanse.DeserializeToStr<T>(data);
        }

        /// <summary>
        /// Always asks the web first and returns the whole response text rather than its data
        /// field. validFunc lets a caller apply its own check and defaults to ValidFuturesResponse.
        /// </summary>
        public static async Task<string> GetFuturesDataAsStringAsync(string url, FuturesDataType dataType, Func<string, FuturesDataType, bool> validFunc = null)
        {
            try
            {
                if (validFunc == null)
                {
                    validFunc = ValidFuturesResponse;
                }
                string response = await GetFuturesDataFromWebAsync(url).ConfigureAwait(false);
                bool isValid = false;
                // A validator that throws on the web response is logged and counted as invalid, so
                // the cache is tried. The second call, on the cached text, has no inner guard, and
                // a throw there ends in the outer catch and returns null.
                try
                {
                    isValid = validFunc(response, dataType);
                }
                catch (Exception ex)
                {
                    APMLogger.AddTradeExceptionAndLocal(ex, $"FuturesWebDataHelper.GetFuturesDataAsStringAsync.ValidFuturesResponse", $"{ex}");
                }
                if (!isValid)
                {
                    APMLogger.AddErrorLog("FuturesWebRequestFailed", dataType.ToString(), "", new string[] { dataType.GetDescription() ?? "" });
                    response = await FuturesDataBackupManager.Instance.QueryAsync(dataType.ToString());
                    if (!validFunc(response, dataType))
                    {
                        LogHelper.Trade.LogError($"FuturesDataAsString:Get {dataType} cache failed");
                        return null;
                    }
                    LogHelper.Trade.LogInfo($"FuturesDataAsString:Get {dataType} cache success");
                }
                else
                {
                    await FuturesDataBackupManager.Instance.UpdateDataAsync(dataType.ToString(), response);
                }
                return response; 
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, $"FuturesWebDataHelper.GetFuturesDataAsStringAsync.{dataType}", $"{ex}");
                return null;
            }
        }

        public static async Task<string> GetFuturesVersionAsync()
        {
            try
            {
                // Goes straight to the web with no cache fallback, and nothing is written to the
                // backup.
                var response = await GetFuturesDataFromWebAsync(HttpManager.GetReplaceUrl(UrlType.FuturesCompanyVersion)).ConfigureAwait(false);
                if (!ValidFuturesResponse(response, FuturesDataType.COMPANYVERSION))
                {
                    return null;
                }
                // The data field as text, or null when the field is absent.
                var data = JsonHelper.GetJObjectByString(response)["data"]?.ToString();
                return data;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"FuturesVersion:Get failed, {ex}");
                return null;
            }
        }

        /// <summary>
        /// 通过url从Web获取数据
        /// </summary>
        /// <param name="url">网址</param>
        /// <returns>该网址响应内容</returns>
        private async static Task<string> GetFuturesDataFromWebAsync(string url)
        {
            try
            {
                // Any exception here becomes null, so callers treat a network failure the same as
                // an invalid response.
                return await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", 3000, null, null, null).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"Get {url} failed, {ex}");
                return null;
            }
        }

        /// <summary>
        /// 校验网址响应内容，满足条件返回true，反之返回false
        /// </summary>
        /// <param name="response">网址响应内容</param>
        /// <param name="dataType">响应数据类型</param>
        /// <returns></returns>
        private static bool ValidFuturesResponse(string response, FuturesDataType dataType = FuturesDataType.COMPANIESDETAIL)
        {
            try
            {
                if (string.IsNullOrEmpty(response))
                    return false;
                var json = JsonHelper.GetJObjectByString(response);
                if (json == null) return false;
                // The code value must render as "0": {"code":0,...} passes, while {"code":1}
                // fails. A body whose lookup throws, for example one without code, is logged and
                // also gives false.
                if (json["code"].ToString() != "0")
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return false;
            }
            return true;
        }
    }
}
