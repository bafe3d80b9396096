/*
 * Implements IQuoteAdapter on top of one HsServiceCaller. Init copies the connection settings from
 * AdapterCfg. In Fens mode it first calls function 338415 to replace the address, safe mode and
 * password with those returned by the server, then opens the quote connection. Sub and UnSub send
 * subscription requests with issue type 33100 and only work after a successful Init. Quotes pushed
 * by the caller are forwarded with their symbol as the first event argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;

namespace Flight.Quote
{
    /// <summary>
    /// 恒生行情适配器
    /// </summary>
    public class UFXQuoteAdapter : IQuoteAdapter
    {
        /// <summary>
        /// The only connection holder for this adapter; it is created with the adapter and released
        /// in Dispose.
        /// </summary>
        private readonly HsServiceCaller _serviceCaller = new HsServiceCaller();
        /// <summary>
        /// Set only by Init, from whether a connection was created. Sub and UnSub refuse to run
        /// while it is false.
        /// </summary>
        bool isConnected = false;
        public QuoteAdapterCfg AdapterCfg { get; set; }
        public event Action<string, QuoteInfo> OnQuoteReceived;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            // A blank address fails Init before any settings are copied or handlers attached.
            if (string.IsNullOrWhiteSpace(AdapterCfg.Address))
            { return false; }
            _serviceCaller.Address = AdapterCfg.Address;
            _serviceCaller.AuthFile = AdapterCfg.Auth;
            // The communication password is copied only together with a non-empty safe mode;
            // otherwise both keep their previous values.
            if (!string.IsNullOrEmpty(AdapterCfg.SafeMode))
            {
                _serviceCaller.SafeMode = AdapterCfg.SafeMode;
                _serviceCaller.CommunicatePwd = AdapterCfg.CommuPassword;
            }
            _serviceCaller.OnRegistered += _serviceCaller_OnRegistered;
            _serviceCaller.OnQuoteReceived += _serviceCaller_OnQuoteReceived;
            //综合行情配置模式
            if (AdapterCfg.IsFens)
            {
                // The lookup runs over a connection to the configured address. That connection is
                // closed right after, so the quote connection below uses whatever address GetFens
                // chose.
                var res = GetFens();
                _serviceCaller.DisConnect();//关闭连接
                if (res.IsError)
                {
                    Privotec.Util.LogHelper.Trade.LogError("Quote GetFens:" + res.ErrorMsg);
                    return false;
                }

            }
            // A null connection makes Init return false and leaves isConnected false.
            var conn = _serviceCaller.InitConnect();
            isConnected = conn != null;
            return isConnected;
        }

        /// <summary>
        /// Passes the symbol separately so listeners can route a quote without reading it.
        /// </summary>
        void _serviceCaller_OnQuoteReceived(QuoteInfo quote)
        {
            if (this.OnQuoteReceived != null)
            {
                OnQuoteReceived(quote.Symbol, quote);
            }
        }

        void _serviceCaller_OnRegistered()
        {
        }
        /// <summary>
        /// Sent as the op_entrust_way field of the Fens request.
        /// </summary>
        char _entrustWay = '7';

        ResultInfo GetFens()
        {
            var reqFields = new List<RequestField>();
            // Convert.ToSByte on a char gives its code, so '7' becomes 55, which ToSysChar passes
            // through as the char field's value.
            reqFields.Add(new RequestField("op_entrust_way", Convert.ToSByte(_entrustWay), ReqFieldType.Char, 1, 0));
            reqFields.Add(new RequestField("op_station", AdapterCfg.Address, ReqFieldType.String, 255, 0));
            reqFields.Add(new RequestField("fund_account", AdapterCfg.BrokerAccount, ReqFieldType.String, 18, 0));
            reqFields.Add(new RequestField("ar_type", Convert.ToSByte('1'), ReqFieldType.Char, 1, 0));
            // Uses the caller's default timeout of 6000.
            var res = _serviceCaller.CallService(338415, reqFields);
            if (res.IsError)
            {
                return new ResultInfo(-1, res.ErrorMsg);
            }
            // A successful call with no rows is treated as failure, because there is no address to
            // use.
            var data0 = res.Data.FirstOrDefault();
            if (data0 == null)
            {
                return new ResultInfo(-1, "获取Fens行情地址失败");
            }
            // The presence of an error_no column in the first row counts as an error, whatever its
            // value.
            if (data0.ContainsKey("error_no"))//出错
            {
                var err = data0.GetValueOrDefault("error_info", string.Empty).SafeToString();
                return new ResultInfo(-1, err);
            }
            // The first row with a non-blank ar_server supplies the new address, safe level and
            // password. If no row has one, the configured settings stay and the result is still
            // OK.
            foreach (var row in res.Data)
            {
                var addr = row.GetValueOrDefault("ar_server", "").SafeToString();
                if (!string.IsNullOrWhiteSpace(addr))
                {
                    _serviceCaller.Address = addr;
                    _serviceCaller.SafeMode = row.GetValueOrDefault("safe_level", "").SafeToString();
                    _serviceCaller.CommunicatePwd = row.GetValueOrDefault("comm_pwd", "").SafeToString();
                    break;
                }

            }
            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// 订阅symbol
        /// </summary>
        /// <param name="symbols"></param>
        /// <returns></returns>
        public bool Sub(List<string> symbols)
        {
            // Returns false both for a missing connection and for an empty or null list, so
            // callers cannot tell these cases apart.
            if (!isConnected)
            { return false; }
            if (symbols == null || symbols.Count == 0)
            {
                return false;
            }
            // Each symbol becomes one row. Every row has the same two fields in the same order, as
            // the multi-row Pack overload requires.
            var reqFields = new List<IEnumerable<RequestField>>();
            foreach (var symbol in symbols)
            {
                var reqFields1 = new List<RequestField>();
                // The same symbol text fills both code fields.
                reqFields1.Add(new RequestField("futu_code", symbol, ReqFieldType.String, 18, 0));
                reqFields1.Add(new RequestField("contract_code", symbol, ReqFieldType.String, 18, 0));
                reqFields.Add(reqFields1);
            }
            // Any failure reported by the caller, including a disposed caller's code 1, becomes
            // false here.
            var res = _serviceCaller.Subscribe(620001, 33100, reqFields);
            if (res.IsError)
            {
                return false;
            }
            return true;
        }


        public bool UnSub(List<string> symbols)
        {
            if (!isConnected)
            { return false; }
            if (symbols == null || symbols.Count == 0)
            {
                return false;
            }
            var reqFields = new List<IEnumerable<RequestField>>();
            foreach (var symbol in symbols)
            {
                var reqFields1 = new List<RequestField>();
                reqFields1.Add(new RequestField("futu_code", symbol, ReqFieldType.String, 18, 0));
                // Unsubscribe rows carry only futu_code, with the same 33100 issue type as the
                // subscription.
                reqFields.Add(reqFields1);
            }
            var res = _serviceCaller.Subscribe(620002, 33100, reqFields);
            if (res.IsError)
            {
                return false;
            }
            return true;
        }

        public void Dispose()
        {
            // After this, requests through the caller return the logged-out result with code 1, so
            // Sub and UnSub return false.
            _serviceCaller.Dispose();
        }
    }
}
