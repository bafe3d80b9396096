// Stand-in for the conditional/stop-order risk-agreement service (the real one can't be had), served
// by WebServer on the paths Flight.Product's StopOrderSignApi calls:
// - /ljapi/futures/riskevaluat/status: whether a trade account (userid, tradeaccount, qsid, wtid) has
//   signed the agreement and bound its device; unsigned and unbound until the calls below;
// - /ljapi/futures/riskevaluat/sign: records the signature with its questionnaire answer; an empty
//   answer is refused (errorcode -1);
// - /ljapi/futures/riskevaluat/bind: binds a signed account; an unsigned one is refused (-2).
// Every answer is {errorcode, errormsg, result}.
using System.Collections.Concurrent;
using System.Collections.Specialized;

namespace WebServer
{
    public class RiskEvaluationService
    {
        private readonly ConcurrentDictionary<string, string> _signed = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> _bound = new ConcurrentDictionary<string, string>();

        public object Answer(string path, NameValueCollection query)
        {
            string account = string.Join("|", query["userid"], query["tradeaccount"], query["qsid"], query["wtid"]);
            switch (path)
            {
                case "/ljapi/futures/riskevaluat/status":
                    return new { errorcode = 0, errormsg = "success", result = new { sign = _signed.ContainsKey(account), bind = _bound.ContainsKey(account), userid = query["userid"] } };
                case "/ljapi/futures/riskevaluat/sign":
                    if (string.IsNullOrEmpty(query["answer"]))
                        return new { errorcode = -1, errormsg = "no questionnaire answer", result = (object)null };
                    _signed[account] = query["answer"];
                    return new { errorcode = 0, errormsg = "success", result = (object)null };
                case "/ljapi/futures/riskevaluat/bind":
                    if (!_signed.ContainsKey(account))
                        return new { errorcode = -2, errormsg = "the agreement is not signed", result = (object)null };
                    _bound[account] = query["deviceid"] ?? string.Empty;
                    return new { errorcode = 0, errormsg = "success", result = (object)null };
            }
            return null;
        }
    }
}
