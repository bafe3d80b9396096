/*
 * Talks to the UGC service over HTTP POST: QueryAsync reads module data, and ModifyAsync writes
 * fields under a version number. Both format the configured URL template with the biz type, attach
 * the cookie from CookieManager and send a JSON body tagged with a fixed from value. Both then
 * check the reply in the same order: empty text, unparsable JSON, missing status_code, then a
 * non-numeric or non-zero status_code, whose status_msg becomes the error message. Results use
 * code 0 with "ok" for success, and -1 with a message and default data for any failure, including
 * exceptions, which are logged first.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Jalsavan.Sdk.Ugc
{
    /// <summary>
    /// UGC 数据交互类（基于 HTTP POST 接口）
    /// </summary>
    public static class UgcWebHelper
    {
        /// <summary>
        /// 查询 UGC 模块数据
        /// </summary>
        /// <param name="bizType">业务类型标识（URL 路径参数）</param>
        /// <param name="modules">需要查询的模块列表</param>
        /// <returns>查询结果（包含模块数据与版本号集合）</returns>
        public static async Task<ResultInfo<List<UgcKvRspModel>>> QueryAsync(string bizType, List<string> modules)
        {
            // Rejects an empty biz type or a null or empty module list before any request is made.
            if (string.IsNullOrEmpty(bizType) || modules == null || !modules.Any())
            {
                return new ResultInfo<List<UgcKvRspModel>>(-1, "参数异常", null);
            }

            try
            {
                string rsp = string.Empty;
                string url = string.Format(HttpManager.GetReplaceUrl(UrlType.FUTURES_UGC_QUERY), bizType);
                string cookie = await CookieManager.ForceGetCookie();

                // The body takes the form {"from":"futures-pc","modules":[...]}, with one string
                // per requested module.
                var jsonObject = new JsonObject
                {
                    ["from"] = "futures-pc"
                };
                var array = new JsonArray();
                foreach (var module in modules)
                {
                    array.Add(module);
                }
                jsonObject["modules"] = array;
                var curPostString = jsonObject.ToJsonString();
                rsp = await HttpHelper.HttpPostStringAsync(url, curPostString, "application/json", 4000, null, cookie, null);
                if (string.IsNullOrEmpty(rsp))
                {
                    return new ResultInfo<List<UgcKvRspModel>>(-1, "UGC响应内容为空", null);
                }

                var json = JsonHelper.GetJObjectByString(rsp);
                if (json == null)
                {
                    return new ResultInfo<List<UgcKvRspModel>>(-1, "UGC响应内容json序列化结果为空", null);
                }

                string? errorCodeString = json["status_code"]?.ToString();
                if (string.IsNullOrEmpty(errorCodeString))
                {
                    return new ResultInfo<List<UgcKvRspModel>>(-1, "UGC无返回状态码", null);
                }

                // A status code such as "abc" fails TryParse and is handled like a non-zero code.
                if (!int.TryParse(errorCodeString, out int errorCode) || errorCode != 0)
                {
                    string? errorMsg = json["status_msg"]?.ToString();
                    return new ResultInfo<List<UgcKvRspModel>>(-1, errorMsg ?? "", null);
                }


                // The raw reply is parsed again by ParseQueryRsp to pull out the modules.
                List<UgcKvRspModel> ugcs = ParseQueryRsp(rsp);
                return new ResultInfo<List<UgcKvRspModel>>(0, "ok", ugcs);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "UgcWebHelper.QueryAsync", "");
                return new ResultInfo<List<UgcKvRspModel>>(-1, "请求接口异常", null);
            }
        }

        /// <summary>
        /// 修改 UGC 模块数据
        /// </summary>
        /// <param name="bizType">业务类型标识（URL 路径参数）</param>
        /// <param name="module">模块名称</param>
        /// <param name="version">数据版本号（乐观锁用于冲突检测）</param>
        /// <param name="fieldValues">需要修改的字段键值对</param>
        /// <returns>更新结果（包含最新版本号）</returns>
        public static async Task<ResultInfo<int>> ModifyAsync(string bizType, string module, int version, Dictionary<string, string> fieldValues)
        {
            // Rejects an empty biz type or module and a null or empty field set.
            if (string.IsNullOrEmpty(bizType) || string.IsNullOrEmpty(module) || fieldValues == null || !fieldValues.Any())
            {
                return new ResultInfo<int>(-1, "参数异常", 0);
            }

            try
            {
                string rsp = string.Empty;
                string url = string.Format(HttpManager.GetReplaceUrl(UrlType.FUTURES_UGC_MODIFY), bizType);
                string cookie = await CookieManager.ForceGetCookie();

                var jsonObject = new JsonObject
                {
                    ["from"] = "futures-pc",
                    ["module"] = module,
                    ["version"] = version
                };
                var array = new JsonArray();
                // Each dictionary entry becomes {"field":key,"value":value} in the fields array,
                // in the dictionary's enumeration order.
                foreach (var field in fieldValues)
                {
                    var fieldJson = new JsonObject
                    {
                        ["field"] = field.Key,
                        ["value"] = field.Value
                    };
                    array.Add(fieldJson);
                }
                jsonObject["fields"] = array;

                var curPostString = jsonObject.ToJsonString();
                rsp = await HttpHelper.HttpPostStringAsync(url, curPostString, "application/json", 4000, null, cookie, null);
                if (string.IsNullOrEmpty(rsp))
                {
                    return new ResultInfo<int>(-1, "UGC响应内容为空", 0);
                }

                var json = JsonHelper.GetJObjectByString(rsp);
                if (json == null)
                {
                    return new ResultInfo<int>(-1, "UGC响应内容json序列化结果为空", 0);
                }

                string? errorCodeString = json["status_code"]?.ToString();
                if (string.IsNullOrEmpty(errorCodeString))
                {
                    return new ResultInfo<int>(-1, "UGC无返回状态码", 0);
                }

                if (!int.TryParse(errorCodeString, out int errorCode) || errorCode != 0)
                {
                    string? errorMsg = json["status_msg"]?.ToString();
                    return new ResultInfo<int>(-1, errorMsg ?? "", 0);
                }

                // On success the new version is read from data.version. A missing or non-integer
                // value is reported as a failure even though the service returned status 0.
                string? versionStr = json["data"]?["version"]?.ToString();
                if (string.IsNullOrEmpty(versionStr) || !int.TryParse(versionStr, out int modifiedVersion))
                {
                    return new ResultInfo<int>(-1, "UGC无返回版本号", 0);
                }

                return new ResultInfo<int>(0, "ok", modifiedVersion);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "UgcWebHelper.ModifyAsync", "");
                return new ResultInfo<int>(-1, "请求接口异常", 0);
            }
        }

        /// <summary>
        /// Builds one UgcKvRspModel per entry of data.modules, in reply order. Null entries and
        /// entries whose version is missing or not an integer are skipped. A missing module or
        /// fields value becomes an empty string, and fields is kept as the node's text rather than
        /// parsed. A reply without data.modules gives an empty list.
        /// </summary>
        private static List<UgcKvRspModel> ParseQueryRsp(string rsp)
        {
            var ugcs = new List<UgcKvRspModel>();
            var data = JsonHelper.GetJObjectByString(rsp)?["data"]?["modules"]?.AsArray();
            if (data != null)
            {
                foreach (var item in data)
                {
                    if (item != null)
                    {
                        if (!int.TryParse(item["version"]?.ToString(), out int version))
                        {
                            continue;
                        }

                        UgcKvRspModel model = new UgcKvRspModel
                        (
                            item["module"]?.ToString() ?? "",
                            item["fields"]?.ToString() ?? "",
                            version
                        );
                        ugcs.Add(model);
                    }
                }
            }
            return ugcs;
        }
    }

    /// <summary>
    /// Holds one module from a query reply: its name, its fields as text and its version.
    /// </summary>
    public class UgcKvRspModel
    {
        public string Module { get; set; }
        public string JsonString { get; set; }
        public int Version { get; set; }
        public UgcKvRspModel(string module, string json, int version)
        {
            this.Module = module;
            this.JsonString = json;
            this.Version = version;
        }
    }
}
