/*
 * Sends the risk-agreement service calls: status query, sign and bind, each an HTTP GET with the
 * user's identity fields in the query string. The endpoint bases are read from HttpManager when
 * the object is created, and the device id comes from the hardware helper. All three go through
 * HttpRequest, which logs any exception and returns null. Each caller turns null into a -1 result
 * with its own message, and otherwise copies errorcode and errormsg through unchanged. StopSignRsp
 * and StopSignResult describe the JSON reply.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class StopOrderSignApi
    {
        RiskUserInfo _user;
        string _deviceid = "";

        /// <summary>
        /// Resolved once per instance when the object is created, not on each request.
        /// </summary>
        string urlQryUser = HttpManager.GetReplaceUrl(UrlType.RiskEvaluatStatus);
        string urlSign = HttpManager.GetReplaceUrl(UrlType.RiskEvaluatSign);
        string urlBind = HttpManager.GetReplaceUrl(UrlType.RiskEvaluatBind);

        public StopOrderSignApi(RiskUserInfo userInfo)
        {
            _user = userInfo;
            // Sent with sign and bind but not with the status query.
            _deviceid = Privotec.Util.HardWareHelper.GetOnlineMacAddress();
        }

        public async Task<ResultInfo<StopSignResult>> GetUserInfo()
        {
            // Identifies the user by user id, trade account, company id (qsid) and counter id
            // (wtid).
            string url = $"{urlQryUser}?userid={_user.UserID}&tradeaccount={_user.TradeAccount}&qsid={_user.CompanyID}&wtid={_user.CounterID}";

            var rsp = await HttpRequest(url);
            if(rsp==null)
            {
                return new ResultInfo<StopSignResult>(-1,"请求用户签约信息查询接口失败",null);
            }
            // The result is passed along even when errorcode reports an error; StopOrderSign
            // checks IsError and Data.
            return new ResultInfo<StopSignResult>(rsp.errorcode, rsp.errormsg, rsp.result);
        }

        public async Task<ResultInfo> RiskSign(string answer, int time)
        {
            string url = $"{urlSign}?userid={_user.UserID}" +
                $"&tradeaccount={_user.TradeAccount}" +
                $"&qsid={_user.CompanyID}" +
                $"&wtid={_user.CounterID}" +
                $"&answer={answer}" +
                $"&deviceid={_deviceid}" +
                $"&intervaltime={time}" +
                $"&signCondition=1";
            var rsp = await HttpRequest(url);
            if (rsp == null)
            {
                return new ResultInfo( -1, "请求用户签约接口失败");
            }
            return new ResultInfo(rsp.errorcode, rsp.errormsg);
        }

        public async Task<ResultInfo> RiskBind()
        {
            // Bind is the only call that also sends the user account.
            string url = $"{urlBind}?userid={_user.UserID}" +
                $"&useraccount={_user.UserAccount}" +
                $"&tradeaccount={_user.TradeAccount}" +
                $"&qsid={_user.CompanyID}" +
                $"&wtid={_user.CounterID}" +
                $"&deviceid={_deviceid}";
            var rsp = await HttpRequest(url);
            if (rsp == null)
            {
                return new ResultInfo(-1, "请求用户绑定接口失败");
            }
            return new ResultInfo(rsp.errorcode, rsp.errormsg);
        }

        /// <summary>
        /// httpGet请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<StopSignRsp?> HttpRequest(string url)
        {
            try
            {
                // A GET with a form-urlencoded content type and a 4000 argument passed to the
                // helper.
                string? result = await HttpHelper.HttpGetStringAsync(url,
                    "application/x-www-form-urlencoded",
                    4000,
                    null!, null!);
                // Any exception from the request or the JSON parsing is caught below and turned
                // into null.
                var json = JsonParser.Instanse.DeserializeToStr<StopSignRsp>(result!);
                return json;
            }
            catch (Exception ex)
            {
                // Logs the exception so the caller only has to handle the null.
                APMLogger.AddTradeExceptionAndLocal(ex, $"StopOrderSignApi.HttpRequest", $"{ex.ToString()}");

            }
            return null;
        }
    }

    /// <summary>
    /// Filled by StopOrderSign from the counter's outside IDs, the current token and the account.
    /// </summary>
    public class RiskUserInfo
    {
        public string? CompanyID { get; set; }
        public string? CounterID { get; set; }
        public string? UserID { get; set; }
        public string? UserAccount { get; set; }
        public string? TradeAccount { get; set; }
    }
    /// <summary>
    /// 内集接口模型
    /// </summary>
    public class StopSignRsp
    {
        /// <summary>
        /// Copied as the code of the ResultInfo returned by each call.
        /// </summary>
        public int errorcode { get; set; }
        public string? errormsg { get; set; }

        public StopSignResult? result { get; set; }
    }

    /// <summary>
    /// 成功结果值
    /// </summary>
    public class StopSignResult
    {
        /// <summary>
        /// sign is checked for conditionType 1 and signCondition for 2; bind and userid decide
        /// whether the bind call runs.
        /// </summary>
        public bool sign { get; set; }
        public bool bind { get; set; }
        public string? userid { get; set; }
        public string? useraccount { get; set; }
        public bool signCondition { get; set; }
    }
}
