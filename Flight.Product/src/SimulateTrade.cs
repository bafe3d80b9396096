/*
 * Looks up a user's simulated-trading contest account and a simulated trading account over HTTP,
 * and keeps a settings flag for the contest entry. GetMatchAccount fetches the contest list with a
 * freshly forced cookie and picks one account from it. GetAccount queries the trading account and,
 * when the server reports an error code, falls back to RegisterAccount and returns whatever that
 * call yields. Responses are parsed into the nested result classes. IsNewSimulateMatch and
 * SimulateMatchClicked share the NewSimulateMath setting, where "0" marks the entry as not yet
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Util;
using System.Linq;

namespace Flight.Product
{
    public class SimulateTrade
    {

        //-1：请求异常
        //-2：未参赛
        public static async Task<ResultInfo<string>> GetMatchAccount(string jalsavanUserID, string matchID = "")
        {
            // Never throws. Every failure, caught exceptions included, becomes a ResultInfo with
            // code -1 or -2, and success is code 0 with the account string as data.
            try
            {
                if (string.IsNullOrWhiteSpace(jalsavanUserID))
                {
                    return new ResultInfo<string>(-1, "ContosoID为空");
                }
                string encodeID = Privotec.Util.CryptoUtil.Cryptography.UrlEncode(EncryptOrg.DESEncrypt2(jalsavanUserID, "YOUR_DES_KEY"));
                string url = HttpManager.GetReplaceUrl(UrlType.SimulateMatchList) ?? "";
                string ck = await CookieManager.ForceGetCookie();
                string ret = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", 4000,null,ck);
                if (string.IsNullOrEmpty(ret))
                {
                    return new ResultInfo<string>(-1, "连接失败,请检查代理");
                }
                var data = JsonParser.Instanse.DeserializeToStr<SimulateTradeMatch>(ret);
                if (data == null)
                {
                    return new ResultInfo<string>(-1, "模拟大赛接口异常");
                }
                // Server code -652 or a missing data list both mean the user has not entered, so
                // -2 is returned before any other non-zero code is reported as -1 with the
                // server's message.
                if (data.code == -652 || data.data == null || data.data == null)
                {
                    return new ResultInfo<string>(-2, "用户未报名参加模拟大赛");
                }
                else if (data.code != 0)
                {
                    return new ResultInfo<string>(-1, data.msg);
                }
                Match match = null;
                // With a match ID, only the entry whose match_code equals it counts. No hit still
                // returns code 0 with an empty account, so callers must check the data and not
                // just the code.
                if (!string.IsNullOrEmpty(matchID))
                {
                    match = data.data.Find(x => x.match_code == matchID);
                    return new ResultInfo<string>(0, "OK", match == null ? "" : match.account);
                }
                // Without a match ID the last entry wins: entries A, B, C give C's account. An
                // empty list gives code 0 with an empty string.
                match = data.data.LastOrDefault();
                return new ResultInfo<string>(0, "OK", match == null ? "" : match.account);
            }
            catch (Exception e)
            {
                return new ResultInfo<string>(-1, e.Message);
            }
        }



        /// <summary>
        /// Returns the account's usrid. When the query's errorcode is non-zero, it registers the
        /// user instead and returns the registration's o_ret_msg as data. Exceptions are logged
        /// through APMLogger and turned into -1.
        /// </summary>
        public static async Task<ResultInfo<string>> GetAccount(string jalsavanUserID)
        {
            try
            {
                var ret = await HttpHelper.HttpGetStringAsync(string.Format(HttpManager.GetReplaceUrl(UrlType.SimulateAccount), jalsavanUserID), "application/x-www-form-urlencoded", 4000);
                if (ret == null)
                {
                    return new ResultInfo<string>(-1, "连接失败,请检查代理");
                }
                var data = JsonParser.Instanse.DeserializeToStr<VerifyResult<Account>>(ret);
                // Any non-zero errorcode triggers a registration attempt, and a failed
                // registration's code and message pass straight through.
                if (data.errorcode != 0)
                {
                    var rettemp = await RegisterAccount(jalsavanUserID);
                    if (rettemp.IsError)
                    {
                        return rettemp;
                    }
                    return new ResultInfo<string>(0, "OK", rettemp.Data);
                }
                var result = data.result.First();
                return new ResultInfo<string>(0, "OK", result.usrid);
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, $"{nameof(SimulateTrade)}.{nameof(GetAccount)}", e.ToString() ?? "");
                return new ResultInfo<string>(-1, e.Message);
            }
        }


        /// <summary>
        /// Registers the user through a fixed GET request. It has no try/catch, so network or parse
        /// exceptions reach the caller, where GetAccount catches them. The server's errorcode
        /// becomes the result code unchanged.
        /// </summary>
        public static async Task<ResultInfo<string>> RegisterAccount(string jalsavanUserID)
        {
            string ret = await HttpHelper.HttpGetStringAsync("http://trade.broker.example:8088/verify/mnqh.php?reqtype=add_user&p_userid=" + jalsavanUserID + "&yybid=1&datatype=json", "application/x-www-form-urlencoded", 4000);
            var data = JsonParser.Instanse.DeserializeToStr<VerifyResult<RetMsg>>(ret);
            if (data.errorcode != 0)
            {
                return new ResultInfo<string>(data.errorcode, data.errormsg);
            }
            else
            {
                var ret_msg = data.result.First();
                return new ResultInfo<string>(0, "OK", ret_msg.o_ret_msg);
            }
        }

        /// <summary>
        /// True only while the NewSimulateMath setting is exactly "0"; any other value gives false.
        /// </summary>
        public static bool IsNewSimulateMatch()
        {
            var trade=AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.NewSimulateMath) == "0"; 
            return trade;
        }

        /// <summary>
        /// Writes "1" only when the value is "0", so after the first click later clicks leave the
        /// setting untouched.
        /// </summary>
        public static void SimulateMatchClicked()
        {
            if(AppService.ConfigAccessor.GetProperty<TradeSettings, string>(s => s.Common.NewSimulateMath) == "0")
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, string>(s => s.Common.NewSimulateMath,"1");
            }
        }

        /// <summary>
        /// Shape of the verify JSON; GetAccount and RegisterAccount read errorcode, errormsg and
        /// the first item of result.
        /// </summary>
        class VerifyResult<T>
        {
            public int errorcode { get; set; }
            public string errormsg { get; set; }
            public string islaunched { get; set; }
            public List<T> result { get; set; }
            public List<T> list { get; set; }
        }

        class Account
        {
            public string usrid { get; set; }
        }

        class RetMsg
        {
            public string o_ret_msg { get; set; }
        }

        class SimulateTradeMatch
        {
            public int code { get; set; }
            public string msg { get; set; }
            public List<Match> data { get; set; }
        }

        public class Match
        {

            public string match_code { get; set; }

            public string account { get; set; }

            public string title { get; set; }

            public string subtitle { get; set; }

            public string icon { get; set; }

            public string time { get; set; }

            public string count_id { get; set; }

            public string number { get; set; }
        }
    }
}
