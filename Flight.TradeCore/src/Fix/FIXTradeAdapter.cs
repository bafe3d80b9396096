/*
 * Adapts a futures trading counter to the ITradeAdapter interface. Each request builds a list of
 * numbered FixRequestField values and sends it with serviceCall.CallService under a service
 * number. It then reads rows from the returned session handle with the FixDLLImport getters and
 * releases that handle in a finally block. Init must run first: it pads the account, connects,
 * logs in, subscribes to pushes and loads the per-exchange trade codes that SendOrder needs.
 * Contract, commission, margin, bank-name and position-detail results are cached in instance
 * fields that later calls read. Order, trade, connection and status pushes from serviceCall are
 * parsed with the same row readers as the queries and raised again as events.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;

namespace Flight.TradeCore.Fix
{
    /// <summary>
    /// One instance serves one account. Its caches (ContractDict, commission, margin, bank names,
    /// trade codes, position details, own order IDs) live only in memory and start empty for every
    /// new instance.
    /// </summary>
    public class FIXTradeAdapter : ITradeAdapter, IDisposable, ITradeCache
    {
        /// <summary>
        /// Must be set before Connect or Init, because it supplies the address, broker account,
        /// password, app ID and auth code and is handed to serviceCall. Login writes
        /// TradeAdapterCfgEx back into it, Init writes ProfitAlgorithm, and ModifyUserPassword
        /// replaces Password.
        /// </summary>
        public TradeAdapterCfg AdapterCfg { get; set; }

        public event Action<string> OnDisConnected;
        public event Action<string> OnConnected;
        public event Action<OrderInfo> OnOrderChanged;
        public event Action<TransactionInfo> OnTransactionChanged;
        public event Action<TradeErrorType,string> OnError;

        /// <summary>
        /// Raised from the background task started by Init once the futures contract query returns,
        /// with true only when that query's error number is 0. It is not raised at all when
        /// IsInitContractInfos is false.
        /// </summary>
        public event Action<bool> HasInited;

        /// <summary>
        /// GetBankBalance raises this after polling whatever the outcome, while the two transfer
        /// methods raise it only after polling succeeds.
        /// </summary>
        public event Action OnBankBrokerChanged;
        /// <summary>
        /// Carries trading status entries from GetStatus and from status pushes, each wrapped as a
        /// TradeStatus message.
        /// </summary>
        public event Action<TradeMsg> Notify;

        /// <summary>
        /// Set at the start of Dispose; the connection callback checks it and ignores every event
        /// once it is true.
        /// </summary>
        private bool isDisposing = false;

        private double cancelOrderPrice;

        /// <summary>
        /// GetTradeLoginInfo writes TradingDay into this object in place and returns this same
        /// instance, so callers holding it see later updates.
        /// </summary>
        public TradeLoginInfo LoginInfo { get; set; } = new TradeLoginInfo();

        /// <summary>
        /// 台账发送交易编码，通过查询交易编码返回
        /// </summary>
        private Dictionary<string, string> exchangeTradeNoDict = new Dictionary<string, string>();

        /// <summary>
        /// Incremented with Interlocked in SendOrder, so the first order carries 1, the second 2,
        /// and so on; the value is sent as text in field 797.
        /// </summary>
        private int requestID = 0;

        /// <summary>
        /// 转换场外标记
        /// </summary>
        private const string WBDM = "222";

        /// <summary>
        /// 损失资金账号方便网络请求参数组建
        /// </summary>
        private string fundAccount = string.Empty;
        /// <summary>
        /// 在头部补0的账号
        /// </summary>
        private string leftFillZeroAccount = string.Empty;

        /// <summary>
        /// 合约对应的信息
        /// </summary>
        public Dictionary<string, ContractInfo> ContractDict { get; set; } = new Dictionary<string, ContractInfo>();

        /// <summary>
        /// 银行对应的关系
        /// </summary>
        private Dictionary<string, string> bankDict = new Dictionary<string, string>();

        /// <summary>
        /// Guards commisionDict only. marginDict is a ConcurrentDictionary, and ContractDict is
        /// locked on itself.
        /// </summary>
        private readonly object commisionLock = new object();

        /// <summary>
        /// 合约手续费字典
        /// </summary>
        private Dictionary<string, ContractCommision> commisionDict = new Dictionary<string, ContractCommision>();

        /// <summary>
        /// 合约保证金字典
        /// </summary>
        private ConcurrentDictionary<string, ContractMargin> marginDict = new ConcurrentDictionary<string, ContractMargin>();

        /// <summary>
        /// 随着公司通知相关
        /// </summary>
        private string CompanyNotice = string.Empty;

        /// <summary>
        /// 当前用户的委托，用来区分是公司端的委托还是自己软件下达的委托
        /// 顶点没有下单修饰，推送的下单全部是外单，所以需要自己区分
        /// </summary>
        private List<string> _orderList = new List<string>();

        /// <summary>
        /// 是否顶点依赖，无合约查询不能进入交易
        /// </summary>
        public bool IsInitContractInfos { get; set; } = true;

        /// <summary>
        /// 持有仓位
        /// </summary>
        private List<FixPositionInfoDetail> investorPositions = new List<FixPositionInfoDetail>();

        /// <summary>
        /// All CallService requests and all push callbacks go through this single instance, and
        /// Dispose tears it down.
        /// </summary>
        private readonly ServiceCall serviceCall = new ServiceCall();

        /// <summary>
        /// Hooks the four push handlers at construction, so they are attached before Init
        /// subscribes. Each handler receives a session handle that it parses with the same readers
        /// the queries use.
        /// </summary>
        public FIXTradeAdapter()
        {
            this.serviceCall.OnOrderChanged += OnSubscribeOrder_CallBack;
            this.serviceCall.OnTradeChanged += OnSubscribeTrade_CallBack;
            this.serviceCall.OnConnectChanged += OnSubscribeConnect_CallBack;
            serviceCall.OnTradeMsgChanged += ServiceCall_OnTradeMsgChanged;
        }

        /// <summary>
        /// Only probes the configured address; it does not log in or subscribe. Being async void,
        /// it returns to the caller at the first await. A missing config or blank address returns
        /// silently, and a failed probe raises no event at all.
        /// </summary>
        public async void Connect()
        {
            if (this.AdapterCfg == null || string.IsNullOrWhiteSpace(this.AdapterCfg.Address))
            {
                return;
            }

            // The probe runs against the config copied here, so it uses the current address even
            // when Init has never run.
            this.serviceCall.AdapterCfg = this.AdapterCfg;

            // Only a successful probe raises OnConnected with the address; the probe result itself
            // is not passed back to the caller.
            var result = await this.serviceCall.TestConnectAsync();
            if (!result.IsError)
            {
                this.OnConnected?.Invoke(this.AdapterCfg.Address);
            }
        }
        
        /// <summary>
        /// Returns the login result as soon as the synchronous steps finish. Contract loading and
        /// the status query continue on a thread-pool task, so callers must wait for HasInited
        /// before relying on ContractDict. A failure in connect, login or subscription stops the
        /// sequence there and is returned.
        /// </summary>
        public ResultInfo Init()
        {
            // Every later request sends this value as field 605, so it must be set before any
            // other call. For example, account 12345 becomes 000000012345, while PadLeft leaves an
            // account of 12 or more characters unchanged.
            this.leftFillZeroAccount = this.AdapterCfg.BrokerAccount.PadLeft(12, '0');

            serviceCall.AdapterCfg = AdapterCfg;

            // 建立连接
            if (serviceCall.InitConnect().IsError)
            {
                // The connection failure detail is dropped and replaced by -1 with a fixed
                // message.
                return new ResultInfo(-1, "连接失败");
            }

            var logIn = ReqUserLogin();
            if (logIn.IsError)
            {
                // A failed login is returned exactly as reported, and no subscription is
                // attempted.
                return logIn;
            }

            // Subscription comes after login; the push handlers wired in the constructor receive
            // nothing until this succeeds.
            var subResult = this.serviceCall.SubCallback();
            if (subResult.IsError)
            {
                return subResult;
            }

            // Fills exchangeTradeNoDict, which SendOrder needs for every exchange. Its result is
            // not checked, so a failure here only shows up later as orders refused locally for a
            // missing trade code.
            ReqQryUserTradeNo();
            // QryBrokerTradingParams always returns a fixed default, so for this adapter
            // ProfitAlgorithm is always AnyConditionByPosition.
            AdapterCfg.ProfitAlgorithm = QryBrokerTradingParams().Data.ProfitAlgorithm;
            //合约查询放到异步
            Task.Run(() =>
            {
                // When this flag is false, both the contract query and HasInited are skipped and
                // only GetStatus runs.
                if (IsInitContractInfos)
                {
                    // 查询合约
                    var listContractResult = GetContractInfo(new GetContractArg() { ProductClass = ProductClass.Futures });
                    HasInited?.Invoke(listContractResult.ErrorNo == 0);
                    if (listContractResult.IsError)
                    {
                        // Returning here also skips GetStatus, so no initial trading status is
                        // published after a failed contract load.
                        OnError?.Invoke(TradeErrorType.DisConnectWarn, "该交易地址网络较慢，\r\n请选择其他通道");
                        return;
                    }
                }

                // Publishes the current trading status through Notify after the contract list is
                // in place.
                GetStatus();
            });
  
            return logIn;
        }

        /// <summary>
        /// Sends the account, external code, password, login mode and category, followed by the
        /// machine information from GetSystemInfo, the app ID and the auth code. The notice text is
        /// read from the login reply before the session is released, so GetNoticeInfo can return it
        /// later.
        /// </summary>
        private ResultInfo ReqUserLogin()
        {
            var args = new List<FixRequestField>();
            /*账户*/
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            /*外部编码*/
            args.Add(new FixRequestField { FunctionCode = 7153, Value = WBDM, FieldType = FixReqFieldType.String });
            /*操作口令*/
            args.Add(new FixRequestField { FunctionCode = 598, Value = this.AdapterCfg.Password, FieldType = FixReqFieldType.String });
            /*登录方式：0-账号密码登录*/
            args.Add(new FixRequestField { FunctionCode = 781, Value = 0, FieldType = FixReqFieldType.Int });
            /*登录类别：0-交易，1-风管*/
            args.Add(new FixRequestField { FunctionCode = 735, Value = 0, FieldType = FixReqFieldType.Int });
            /*系统信息*/
            StringBuilder buf = new StringBuilder(1024);
            StringBuilder bufInt = new StringBuilder(1024);
            // GetSystemInfo fills both 1024-character buffers and returns a status code. All three
            // values are stored in the config extension and are also sent as fields 10300 to
            // 10302.
            int result = FixDLLImport.GetSystemInfo(buf, 1024, bufInt, 1024);

            // On a fresh config TradeAdapterCfgEx can be null, so it is created before the system
            // information is stored into it.
            if (this.AdapterCfg.TradeAdapterCfgEx == null)
            {
                this.AdapterCfg.TradeAdapterCfgEx = new TradeAdapterCfgEx();
            }
            this.AdapterCfg.TradeAdapterCfgEx.SystemInfo = buf.ToString();
            this.AdapterCfg.TradeAdapterCfgEx.SysInfoIntegrity = bufInt.ToString();
            this.AdapterCfg.TradeAdapterCfgEx.SysInfoResult = result;

            args.Add(new FixRequestField { FunctionCode = 10300, Value = buf.ToString(), FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 10301, Value = bufInt.ToString(), FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 10302, Value = result, FieldType = FixReqFieldType.Int });
            args.Add(new FixRequestField { FunctionCode = 10303, Value = this.AdapterCfg.AppID, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 10307, Value = "1", FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 10308, Value = this.AdapterCfg.AuthCode, FieldType = FixReqFieldType.String });

            // The handle starts at 0 and CallService sets it through ref. The finally block
            // releases whatever value it holds, including when CallService reports an error or
            // throws.
            int sess = 0;
            try
            {
                // Service 16468 is the login request; its result is returned unchanged after the
                // notice is read.
                var login = serviceCall.CallService(16468, args, ref sess);
                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                // Field 1777 of the first row is kept as the notice text. It is read even when the
                // login reported an error.
                FixDLLImport.Fix_GetItem(sess, 1777, buffer, 512, 0);
                this.CompanyNotice = buffer.ToString();
                return login;
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// 查询用户交易编码
        /// </summary>
        /// <returns></returns>
        private ResultInfo ReqQryUserTradeNo()
        {
            List<FixRequestField> args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            var sess = 0;

            try
            {
                // Service 16106 takes only the padded account. The rows are parsed before finally
                // releases the session, because the row readers need the live handle.
                var call = serviceCall.CallService(16106, args, ref sess);
                if (call.IsError)
                {
                    return call;
                }

                return ParseTradeNo(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Fills exchangeTradeNoDict keyed by the exchange string exactly as the counter returns
        /// it. SendOrder looks it up with the ToExchange conversion, so both must produce the same
        /// string. A repeated exchange, including one seen when this runs again on the same
        /// instance, replaces the earlier trade code.
        /// </summary>
        private ResultInfo ParseTradeNo(int sess)
        {
            // An empty reply is reported as -1 and leaves the dictionary untouched.
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo(-1, "返回内容没有数据");
            }

            for (int i = 0; i < count; i++)
            {
                // One buffer is reused for the three fields of each row. Each Fix_GetItem call
                // overwrites it, so every value is copied out with ToString before the next read.
                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 1716, buffer, 512, i);
                var tradeCode = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 605, buffer, 512, i);
                var accountCode = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                var exchange = buffer.ToString();

                // Indexer assignment instead of Add means duplicates overwrite without throwing.
                // For example, two rows for the same exchange leave the second row's trade code.
                this.exchangeTradeNoDict[exchange] = tradeCode;
            }

            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// 资金查询
        /// </summary>
        /// <returns></returns>
        public ResultInfo<AssetInfo> GetAssestInfo()
        {
            // Queries the RMB fund record. The parse step also stores the fund account that
            // GetCFMMCTradingAccountToken, GetBankBalance and both transfer requests send as field
            // 716, so those calls send an empty fund account until this has run.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 511, Value = "RMB", FieldType = FixReqFieldType.String });
            int sess = 0;
            try
            {
                var call = serviceCall.CallService(16303, args, ref sess);
                if (call.IsError)
                {
                    // The counter's error number and message are passed through with no asset.
                    return new ResultInfo<AssetInfo>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseAssest(sess);
            }
            finally
            {

                FixDLLImport.Fix_ReleaseSession(sess);
            }
           
        }

        /// <summary>
        /// Walks the rows in order and returns the first one whose currency resolves to RMB; rows
        /// in other currencies are read and discarded. When no row is RMB the result is -1 with no
        /// data.
        /// </summary>
        private ResultInfo<AssetInfo> ParseAssest(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<AssetInfo>(-1, "返回内容没有资金数据", null);
            }

            for (int i = 0; i < count; i++)
            {
                AssetInfo asset = null;

                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 716, buffer, 512, i);
                // Every row read overwrites fundAccount. After a successful return it holds the
                // RMB row's value; after a failed search it holds the last row's.
                this.fundAccount = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 605, buffer, 512, i);
                var accountID = buffer.ToString();

                var availble = FixDLLImport.Fix_GetDouble(sess, 619, i);
                var withdraw = FixDLLImport.Fix_GetDouble(sess, 617, i);
                var current = FixDLLImport.Fix_GetDouble(sess, 1779, i);
                var margin = FixDLLImport.Fix_GetDouble(sess, 1720, i);
                var PreBalance = FixDLLImport.Fix_GetDouble(sess, 803, i);
                var InBalance = FixDLLImport.Fix_GetDouble(sess, 895, i);
                var OutBalance = FixDLLImport.Fix_GetDouble(sess, 896, i);
                var currMargin = FixDLLImport.Fix_GetDouble(sess, 1735, i);
                var frozenMargin = FixDLLImport.Fix_GetDouble(sess, 1461, i);
                var commission = FixDLLImport.Fix_GetDouble(sess, 1746, i);
                var CloseProfit = FixDLLImport.Fix_GetDouble(sess, 1776, i);
                var DropIncome = FixDLLImport.Fix_GetDouble(sess, 1774, i);
                var MortgageableFund = FixDLLImport.Fix_GetDouble(sess, 2572, i);
                var MortgageAvailable = FixDLLImport.Fix_GetDouble(sess, 2571, i);
                var MortgageIn = FixDLLImport.Fix_GetDouble(sess, 2570, i);
                var MortgageOut = FixDLLImport.Fix_GetDouble(sess, 2569, i);

                FixDLLImport.Fix_GetItem(sess, 511, buffer, 512, i);
                var currencyStr = buffer.ToString();
                // Enum.TryParse is case-sensitive and on failure sets currency to the enum's
                // default. The check below then maps any casing of RMB, such as rmb, back to
                // Currency.RMB. Other unrecognised strings keep the default value.
                Currency currency = Currency.RMB;
                if (!Enum.TryParse(currencyStr, out currency))
                {
                    if (currencyStr.ToUpper() == "RMB")
                    {
                        currency = Currency.RMB;
                    }
                }

                asset = new AssetInfo
                {
                    AccountID = accountID,
                    Available = availble,
                    Withdraw = withdraw,
                    CurrentBalance = current,
                    Margin = margin,
                    PreBalance = PreBalance,
                    InBalance = InBalance,
                    OutBalance = OutBalance,
                    FrozenMargin = frozenMargin,
                    Commission = commission,
                    CloseProfit = CloseProfit,
                    DropIncome = DropIncome,
                    Currency = currency,
                    MortgageableFund = MortgageableFund,
                    MortgageAvailable = MortgageAvailable,
                    MortgageIn = MortgageIn,
                    MortgageOut = MortgageOut
                };

                if (asset?.Currency == Currency.RMB)
                {
                    return new ResultInfo<AssetInfo>(0, "OK", asset);
                }
            }

            return new ResultInfo<AssetInfo>(-1, "不存在人民币币种的资金信息", null);
        }

        /// <summary>
        /// 查询保证金监控中心的token
        /// </summary>
        /// <returns></returns>
        public ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken()
        {
            // Sends the padded account, the configured broker ID (an empty string when null) and
            // the fund account captured by GetAssestInfo.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            var brokerIDTemp = AdapterCfg.BrokerID == null ? "" : AdapterCfg.BrokerID;//暂用系统状态设置接口的brokerID。
            args.Add(new FixRequestField { FunctionCode = 1703, Value = brokerIDTemp, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 716, Value = fundAccount, FieldType = FixReqFieldType.String });
            int sess = 0;
            try
            {
                var call = serviceCall.CallService(150103, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<CFMMCTradingAccount>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseCFMMCToken(sess);
            }
            finally
            {

                FixDLLImport.Fix_ReleaseSession(sess);
            }

        }

        /// <summary>
        /// Uses only the last row. Convert.ToInt32 needs field 9001 to hold an integer string;
        /// anything else throws instead of returning an error result.
        /// </summary>
        private ResultInfo<CFMMCTradingAccount> ParseCFMMCToken(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<CFMMCTradingAccount>(-1, "返回内容没有数据", null);
            }
            int index = count - 1;//集合数据过大时需要采用最后一组数据。
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
            FixDLLImport.Fix_GetItem(sess, 1703, buffer, 512, index);
            var brokerID = buffer.ToString();
            FixDLLImport.Fix_GetItem(sess, 716, buffer, 512, index);
            var accountID = buffer.ToString();
            FixDLLImport.Fix_GetItem(sess, 9001, buffer, 512, index);
            var keyID = buffer.ToString();
            FixDLLImport.Fix_GetItem(sess, 1777, buffer, 512, index);
            var token = buffer.ToString();
            
            // AccountID is filled from the padded login account rather than field 716, and
            // ParticipantID repeats the broker ID from field 1703.
            var accountTemp = new CFMMCTradingAccount 
            {
                BrokerID = brokerID.ToString(),
                AccountID = leftFillZeroAccount,
                ParticipantID = brokerID.ToString(),
                KeyID = Convert.ToInt32(keyID),
                Token = token.ToString(),

            };

            return new ResultInfo<CFMMCTradingAccount>(0, "查询成功", accountTemp);
        }

        /// <summary>
        /// 银行流水
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg)
        {
            // A null argument returns -1 without calling the counter.
            if (arg == null)
            {
                return new ResultInfo<List<TransferSerial>>(-1, "参数为空", null);
            }

            var call = this.ReqQryTransferSerial(arg);
            // A missing list counts as failure, and the error number and message are copied
            // through.
            if (call.IsError || call.Data == null)
            {
                return new ResultInfo<List<TransferSerial>>(call.ErrorNo, call.ErrorMsg, null);
            }

            // List.Reverse works in place, so the rows come back in the opposite order to the
            // counter's reply; for example, rows A, B, C come back as C, B, A.
            call.Data.Reverse();
            return new ResultInfo<List<TransferSerial>>(0, "OK", call.Data);
        }

        private ResultInfo<List<TransferSerial>> ReqQryTransferSerial(GetTransferSerialArg arg)
        {
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                // Service 12551 is the same one WaitForResult polls, there with extra bank and
                // serial fields.
                var call = serviceCall.CallService(12551, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<TransferSerial>>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseTransferSerial(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Builds one TransferSerial per row. Bank names are filled only for IDs already in
        /// bankDict, which GetContractBanks populates, so a history fetched before that call has no
        /// bank names.
        /// </summary>
        private ResultInfo<List<TransferSerial>> ParseTransferSerial(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<TransferSerial>>(-1, "返回内容没有银行流水数据", null);
            }

            List<TransferSerial> list = new List<TransferSerial>();

            for (int i = 0; i < count; i++)
            {
                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 692, buffer, 512, i);
                var bankID = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 693, buffer, 512, i);
                var bankAccount = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 911, buffer, 512, i);

                FixDLLImport.Fix_GetItem(sess, 695, buffer, 512, i);
                var txcode = buffer.ToString();

                var TradeAmount = FixDLLImport.Fix_GetDouble(sess, 733, i);
                var Fee = FixDLLImport.Fix_GetDouble(sess, 501, i);

                FixDLLImport.Fix_GetItem(sess, 912, buffer, 512, i);
                var serialNo = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 527, buffer, 512, i);
                var datetimeStr = buffer.ToString();

                var errorNo = FixDLLImport.Fix_GetLong(sess, 880, i);

                FixDLLImport.Fix_GetItem(sess, 830, buffer, 512, i);
                var errorMsg = buffer.ToString();

                TransferSerial item = new TransferSerial();
                item.TradeAmount = TradeAmount;

                // Codes 1 and 2 are the two transfer directions and use the amount from field 733.
                // Code 3 is a fee row whose amount comes from field 501 instead. Any other code is
                // Unknown but keeps the field 733 amount.
                if (txcode.ToString() == "1")
                {
                    item.TransferType = TransferType.BankToBroker;
                }
                else if (txcode.ToString() == "2")
                {
                    item.TransferType = TransferType.BrokerToBank;
                }
                else if (txcode.ToString() == "3")
                {
                    item.TradeAmount = Fee;
                    item.TransferType = TransferType.Fee;
                }
                else
                {
                    item.TransferType = TransferType.Unknown;
                }

                item.BankID = bankID.ToString();
                item.BankAccount = bankAccount.ToString();
                if(bankDict.ContainsKey(item.BankID))
                {
                    item.BankName = bankDict[item.BankID];
                }

                item.PlateSerialID = serialNo.ToString();
                // A time that does not parse leaves TradeTime at its default instead of failing
                // the row.
                if (DateTime.TryParse(datetimeStr.ToString(), out DateTime tradeTime))
                {
                    item.TradeTime = tradeTime;
                }

                // Status comes from the per-row code in field 880: 0 means Success, and any other
                // value, positive or negative, means Fail.
                item.EntrustStatus = errorNo == 0 ? EntrustStatus.Success : EntrustStatus.Fail;
                item.ErrorNo = errorNo;
                item.ErrorMsg = errorMsg.ToString();

                list.Add(item);
            }

            return new ResultInfo<List<TransferSerial>>(0, "OK", list);
        }

        /// <summary>
        /// 查询余额
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<double> GetBankBalance(GetBankBalanceArg arg)
        {
            // The counter handles a balance query in two steps. This call submits the request,
            // reads the serial number the counter assigns, and then polls for the outcome through
            // WaitForResult.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 692, Value = arg.BankID, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 693, Value = arg.BankAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 716, Value = fundAccount, FieldType = FixReqFieldType.String });
            // Fix_Encode rewrites the password inside the StringBuilder, so the encoded text is
            // read back from the same buffer. A new buffer is made for the fund password below.
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(arg.BankPassword);
            FixDLLImport.Fix_Encode(buffer);
            args.Add(new FixRequestField { FunctionCode = 910, Value = buffer.ToString(), FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 511, Value = "RMB", FieldType = FixReqFieldType.String });
            // 银行币种暂时写死16，后续等银行开通多币种业务，币种参数从参数配置（银行信息）中获取
            args.Add(new FixRequestField { FunctionCode = 680, Value = "16", FieldType = FixReqFieldType.String });
            buffer = new System.Text.StringBuilder(arg.FundPassword);
            FixDLLImport.Fix_Encode(buffer);
            args.Add(new FixRequestField { FunctionCode = 714, Value = buffer.ToString(), FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 781, Value = 2, FieldType = FixReqFieldType.Int });
            var sess = 0;
            var nSQH = 0;
            try
            {
                // Service 12506 submits the balance request; an error from it returns at once with
                // balance 0 and no polling.
                var call = serviceCall.CallService(12506, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<double>(call.ErrorNo, call.ErrorMsg, 0);
                }

                var count = FixDLLImport.Fix_GetCount(sess);
                if (count < 1)
                {
                    return new ResultInfo<double>(-1, "返回内容没有资金数据", 0);
                }

                // The serial in field 912 of the first row identifies this request while polling.
                // A reply with no rows returns before any polling starts.
                nSQH = FixDLLImport.Fix_GetLong(sess, 912, 0);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }

            // Gives the counter half a second before the first poll. The calling thread stays
            // blocked for the whole wait, about 2.5 seconds plus call time with the default
            // timeout.
            Thread.Sleep(500);

            var addBankResult = WaitForResult(arg.BankID, nSQH);
            // Raised before the outcome is checked, so listeners are notified on both success and
            // failure.
            OnBankBrokerChanged?.Invoke();
            if (addBankResult.IsError)
            {
                // A polling failure is reported as error 1 with the polled message. On success the
                // polled result is returned, and its Data holds the balance.
                return new ResultInfo<double>(1, addBankResult.ErrorMsg, 0);
            }

            return addBankResult;
        }

        /// <summary>
        /// Polls service 12551, filtered by bank and serial number, with a 500 ms pause between
        /// tries. The attempt count is timeout / 500 in integer division: the default 2000 gives 4
        /// queries, 1200 gives 2, and anything below 500 gives none and returns the
        /// default-constructed result. A failed call stops polling at once; otherwise the last
        /// error result is returned.
        /// </summary>
        private ResultInfo<double> WaitForResult(string bankID,int nSQH, int timeout = 2000)
        {
            List<FixRequestField> args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 692, Value = bankID, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 912, Value = nSQH, FieldType = FixReqFieldType.Int });

            ResultInfo<double> queryResult = new ResultInfo<double>();
            
            for (int sleepTime = 500, i = 0; i < timeout / sleepTime; i++)
            {
                var sess = 0;
                try
                {
                    var call = serviceCall.CallService(12551, args, ref sess);
                    if (call.IsError)
                    {
                        return new ResultInfo<double>(call.ErrorNo, call.ErrorMsg, 0);
                    }

                    queryResult = ParseBalance(sess);
                    // Any error result from ParseBalance, including a negative processing code,
                    // leads to another attempt until the count runs out; only a success returns
                    // early.
                    if (!queryResult.IsError)
                    {
                        return queryResult;
                    }

                    // The sleep is inside try, so this attempt's session stays held during the
                    // pause and is released just after.
                    Thread.Sleep(sleepTime);
                }
                finally
                {
                    FixDLLImport.Fix_ReleaseSession(sess);
                }

            }

            return queryResult;
        }

        /// <summary>
        /// Scans the rows for a decisive code in field 880. Code 111 means done, with the amount in
        /// field 501. A negative code is a failure whose text comes from field 830. For example,
        /// codes 0, 0, 111 return the third row's amount. If no row is decisive, errorNo holds the
        /// last row's code: 0 gives error 1 with the waiting message, and any other value gives
        /// error 1 with the not-111 message.
        /// </summary>
        private ResultInfo<double> ParseBalance(int sess)
        {
            var errorNo = 0;
            double balance = 0;
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<double>(-1, "返回内容没有数据", 0);
            }

            for (int i = 0; i < count; i++)
            {
                errorNo = FixDLLImport.Fix_GetLong(sess, 880, i);

                if (errorNo == 111)
                {
                    balance = FixDLLImport.Fix_GetDouble(sess, 501, i);
                    return new ResultInfo<double>(0, "OK", balance);
                }

                if (errorNo < 0)
                {
                    StringBuilder buffer = new StringBuilder(512);
                    FixDLLImport.Fix_GetItem(sess, 830, buffer, 512, i);
                    return new ResultInfo<double>(-1, buffer.ToString(), balance);
                }
            }

            if (errorNo == 0)
            {
                return new ResultInfo<double>(1, "等待处理", balance);
            }

            return new ResultInfo<double>(1, "CLJG不为111", balance);   
        }

        /// <summary>
        /// 银行信息查询
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<ContractBank>> GetContractBanks()
        {
            // Bank names load first so the account rows can be labelled. A failure here returns -1
            // with a fixed message and skips the account query.
            var call = ReqQryBankName();
            if(call.IsError)
            {
                return new ResultInfo<List<ContractBank>>(-1, "请求银行参数失败", null);
            }

            var ret = ReqQryContractBank();
            if (ret.IsError)
            {
                return new ResultInfo<List<ContractBank>>(ret.ErrorNo, ret.ErrorMsg, null);
            }

            List<ContractBank> banks = new List<ContractBank>();
            foreach(var bank in ret.Data)
            {
                if(bankDict.ContainsKey(bank.BankID))
                {
                    bank.BankName = bankDict[bank.BankID];
                }
                banks.Add(bank);
            }

            return new ResultInfo<List<ContractBank>>(0, "OK", banks);
        }

        private ResultInfo ReqQryBankName()
        {
            List<FixRequestField> args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                // Service 12501 returns the bank parameter rows that provide the ID-to-name table.
                var call = serviceCall.CallService(12501, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo(call.ErrorNo, call.ErrorMsg);
                }

                return ParseBankName(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Adds names to bankDict and keeps the first name seen for each ID. The dictionary is
        /// never cleared, so later calls only add IDs it has not seen before.
        /// </summary>
        private ResultInfo ParseBankName(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo(-1, "返回内容没有银行参数数据");
            }

            for(int i = 0 ; i < count ; i ++)
            {
                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 692, buffer, 512, i);
                var bankPkID = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 908, buffer, 512, i);
                var bankName = buffer.ToString();

                if(!bankDict.ContainsKey(bankPkID))
                {
                    bankDict.Add(bankPkID, bankName);
                }
            }

            return new ResultInfo(0, "OK");
        }

        private ResultInfo<List<ContractBank>> ReqQryContractBank()
        {
            List<FixRequestField> args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 511, Value = "RMB", FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                // Service 12502 lists the account's linked bank accounts in RMB.
                var call = serviceCall.CallService(12502, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<ContractBank>>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseContractBank(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Builds the linked-account list. Bank ID and account are read from fields 1160 and 1159,
        /// which differ from the 692 and 693 fields used when sending requests.
        /// </summary>
        private ResultInfo<List<ContractBank>> ParseContractBank(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<ContractBank>>(-1, "返回内容没有银行账户数据", null);
            }

            List<ContractBank> list = new List<ContractBank>();
            for (int i = 0; i < count; i++)
            {
                var bankMarkState = FixDLLImport.Fix_GetLong(sess, 608, i);
                // Rows whose field 608 equals 16 are left out of the list.
                if(bankMarkState == 16)
                {
                    continue;
                }

                StringBuilder buffer = new StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 1160, buffer, 512, i);
                var bankID = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 1159, buffer, 512, i);
                var bankAccount = buffer.ToString();

                ContractBank model = new ContractBank
                {
                    BankID = bankID,
                    BankAccount = bankAccount,
                };

                if(bankDict.TryGetValue(bankID, out string name))
                {
                    model.BankName = name;
                }

                list.Add(model);
            }

            return new ResultInfo<List<ContractBank>>(0, "OK", list);
        }

        /// <summary>
        /// 银行资金转账
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo ReqBankToBroker(BankBrokerTransferArg arg)
        {
            // Same request as ReqBrokerToBank except field 695 is 1 here. Both submit to service
            // 12507, read the serial from field 912, wait 500 ms and poll WaitForResult.
            // OnBankBrokerChanged fires only when polling succeeds.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 692, Value = arg.BankID, FieldType = FixReqFieldType.String });//銀行rowid
            args.Add(new FixRequestField { FunctionCode = 693, Value = arg.BankAccount, FieldType = FixReqFieldType.String });//銀行卡账号
            args.Add(new FixRequestField { FunctionCode = 716, Value = fundAccount, FieldType = FixReqFieldType.String });//资金账号
            /*转账方向 1-银行转期货 2-期货转银行*/
            args.Add(new FixRequestField { FunctionCode = 695, Value = 1, FieldType = FixReqFieldType.Int });
            /*银行密码*/
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(arg.BankPassword);
            FixDLLImport.Fix_Encode(buffer);
            args.Add(new FixRequestField { FunctionCode = 910, Value = buffer.ToString(), FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 511, Value = "RMB", FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 680, Value = "16", FieldType = FixReqFieldType.String });
            /*期货密码*/
            buffer = new System.Text.StringBuilder(arg.FundPassword);
            FixDLLImport.Fix_Encode(buffer);
            args.Add(new FixRequestField { FunctionCode = 714, Value = buffer.ToString(), FieldType = FixReqFieldType.String });
            /*传输流水单标记 1-期货  2-银行*/
            args.Add(new FixRequestField { FunctionCode = 781, Value = 2, FieldType = FixReqFieldType.Int });
            /*转账金额*/
            args.Add(new FixRequestField { FunctionCode = 733, Value = arg.TradeAmount, FieldType = FixReqFieldType.Double });
            var sess = 0;
            var nSQH = 0;
            try
            {
                var call = serviceCall.CallService(12507, args, ref sess);
                if (call.IsError)
                {
                    // Errors from the submit step keep the counter's error number; only a polling
                    // failure below is remapped to 1.
                    return new ResultInfo<double>(call.ErrorNo, call.ErrorMsg, 0);
                }

                var count = FixDLLImport.Fix_GetCount(sess);
                if (count < 1)
                {
                    return new ResultInfo<double>(-1, "返回内容没有资金数据", 0);
                }

                // The serial from the first row links this transfer to its result in the polled
                // query.
                nSQH = FixDLLImport.Fix_GetLong(sess, 912, 0);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }

            // Same half-second head start as GetBankBalance before polling for the transfer
            // outcome.
            Thread.Sleep(500);

            var result = WaitForResult(arg.BankID, nSQH);
            if (result.IsError)
            {
                return new ResultInfo<double>(1, result.ErrorMsg, 0);
            }

            OnBankBrokerChanged?.Invoke();
            return result;
        }

        /// <summary>
        /// 期货资金转账
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg)
        {
            // Mirror of ReqBankToBroker with direction 2 in field 695. Everything else, including
            // service 12507, the pause and the polling, is the same.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 692, Value = arg.BankID, FieldType = FixReqFieldType.String });//银行rowid
            args.Add(new FixRequestField { FunctionCode = 693, Value = arg.BankAccount, FieldType = FixReqFieldType.String });//銀行卡账号
            args.Add(new FixRequestField { FunctionCode = 716, Value = fundAccount, FieldType = FixReqFieldType.String });//资金账号
            /*转账方向 1-银行转期货 2-期货转银行*/
            args.Add(new FixRequestField { FunctionCode = 695, Value = 2, FieldType = FixReqFieldType.Int });
            /*银行密码*/
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(arg.BankPassword);
            FixDLLImport.Fix_Encode(buffer);
            args.Add(new FixRequestField { FunctionCode = 910, Value = buffer.ToString(), FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 511, Value = "RMB", FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 680, Value = "16", FieldType = FixReqFieldType.String });
            /*期货密码*/
            buffer = new System.Text.StringBuilder(arg.FundPassword);
            FixDLLImport.Fix_Encode(buffer);
            args.Add(new FixRequestField { FunctionCode = 714, Value = buffer.ToString(), FieldType = FixReqFieldType.String });
            /*传输流水单标记 1-期货  2-银行*/
            args.Add(new FixRequestField { FunctionCode = 781, Value = 2, FieldType = FixReqFieldType.Int });
            /*转账金额*/
            args.Add(new FixRequestField { FunctionCode = 733, Value = arg.TradeAmount, FieldType = FixReqFieldType.Double });
            var sess = 0;
            var nSQH = 0;
            try
            {
                var call = serviceCall.CallService(12507, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<double>(call.ErrorNo, call.ErrorMsg, 0);
                }

                var count = FixDLLImport.Fix_GetCount(sess);
                if (count < 1)
                {
                    return new ResultInfo<double>(-1, "返回内容没有资金数据", 0);
                }

                nSQH = FixDLLImport.Fix_GetLong(sess, 912, 0);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }

            Thread.Sleep(500);
            var result = WaitForResult(arg.BankID, nSQH);
            if (result.IsError)
            {
                return new ResultInfo<double>(1, result.ErrorMsg, 0);
            }

            OnBankBrokerChanged?.Invoke();
            return result;
        }

        /// <summary>
        /// 合约手续费查询
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg)
        {
            // The whole lookup, including the counter query on a cache miss, runs under
            // commisionLock. Concurrent callers therefore wait for one query instead of each
            // sending their own.
            lock (commisionLock)
            {
                if (arg == null)
                    return new ResultInfo<List<ContractCommision>>(-1, "参数为空", null);

                // A cached symbol returns just that entry. A blank symbol returns every cached
                // entry as soon as anything is cached, even if the cache was filled only by
                // single-symbol queries; for example, after querying only symbol X, a blank query
                // returns a one-item list.
                if (!string.IsNullOrWhiteSpace(arg.Symbol) && this.commisionDict.ContainsKey(arg.Symbol))
                {
                    var item = this.commisionDict[arg.Symbol];
                    return new ResultInfo<List<ContractCommision>>(0, "OK", new List<ContractCommision>() { item });
                }

                if (string.IsNullOrWhiteSpace(arg.Symbol) && this.commisionDict.Count > 0)
                {
                    return new ResultInfo<List<ContractCommision>>(0, "OK", this.commisionDict.Values.ToList());
                }

                // On success every returned row is stored, overwriting older entries for the same
                // symbol. Only the fresh list is returned, not the whole cache.
                var commissions = ReqQryInstrumentCommissionRate(arg);
                if (!commissions.IsError && commissions.Data != null)
                {
                    foreach (var item in commissions.Data)
                    {
                        if (this.commisionDict.ContainsKey(item.Symbol))
                        {
                            this.commisionDict[item.Symbol] = item;
                        }
                        else
                        {
                            this.commisionDict.Add(item.Symbol, item);
                        }
                    }
                    return new ResultInfo<List<ContractCommision>>(0, "OK", commissions.Data);
                }

                return new ResultInfo<List<ContractCommision>>(commissions.ErrorNo, commissions.ErrorMsg, null);
            }
        }

        /// <summary>
        /// With a symbol, the exchange comes from ContractDict, so the contract list must already
        /// be loaded; an unknown symbol fails with error 1 before any request is sent. Without a
        /// symbol, only the account and field 1717 are sent.
        /// </summary>
        private ResultInfo<List<ContractCommision>> ReqQryInstrumentCommissionRate(GetContractCommisionArg arg)
        {
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = this.leftFillZeroAccount, FieldType = FixReqFieldType.String });
            if (!string.IsNullOrWhiteSpace(arg.Symbol))
            {
                if (!this.ContractDict.TryGetValue(arg.Symbol, out var contract))
                {
                    return new ResultInfo<List<ContractCommision>>(1, "根据匹配合约号获取市场失败", null);
                }

                Flight.Base.Exchange_F exchange = contract.Exchange;
                // ToExchange turns the enum into the counter's exchange string, the same
                // conversion SendOrder uses.
                args.Add(new FixRequestField { FunctionCode = 599, Value = FixConvert.ToExchange(exchange), FieldType = FixReqFieldType.String });
                args.Add(new FixRequestField { FunctionCode = 719, Value = arg.Symbol, FieldType = FixReqFieldType.String });
            }
            args.Add(new FixRequestField { FunctionCode = 1717, Value = "0", FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16390, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<ContractCommision>>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseContractCommision(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Builds one entry per row with symbol, exchange and six ratios: open, close and
        /// close-today, each by money and by volume.
        /// </summary>
        private ResultInfo<List<ContractCommision>> ParseContractCommision(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<ContractCommision>>(-1, "返回内容没有合约手续费数据", null);
            }

            List<ContractCommision> list = new List<ContractCommision>();

            for (int i = 0; i < count; i++)
            {
                ContractCommision item = new ContractCommision();

                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                // GetExchange converts the counter's exchange string back to an Exchange_F value.
                var exchange = FixConvert.GetExchange(buffer.ToString());

                var CloseTodayRatioByMoney = FixDLLImport.Fix_GetDouble(sess, 1764, i);
                var CloseTodayRatioByVolume = FixDLLImport.Fix_GetDouble(sess, 1765, i);
                var CloseRatioByMoney = FixDLLImport.Fix_GetDouble(sess, 1823, i);
                var CloseRatioByVolume = FixDLLImport.Fix_GetDouble(sess, 1824, i);

                var OpenRatioByMoney = FixDLLImport.Fix_GetDouble(sess, 1821, i);
                var OpenRatioByVolume = FixDLLImport.Fix_GetDouble(sess, 1822, i);

                // A row where all six ratios hold these values (99 for the money ratios, 999999
                // for the volume ratios) is what the error text calls an unset commission rate.
                // Such a row fails the whole parse with -1 and discards the rows already read. A
                // row with any other value is kept.
                if(CloseRatioByMoney == 99 && CloseTodayRatioByMoney ==99 &&
                    OpenRatioByMoney == 99 && CloseRatioByVolume == 999999 &&
                    CloseTodayRatioByVolume == 999999 && OpenRatioByVolume == 999999)
                {
                    return new ResultInfo<List<ContractCommision>>(-1, "顶点柜台没有设置该合约手续费率", null);
                }

                item.Symbol = symbol.ToString();
                item.Exchange = exchange;
                item.CloseRatioByMoney = CloseRatioByMoney;
                item.CloseRatioByVolume = CloseRatioByVolume;
                item.CloseTodayRatioByMoney = CloseTodayRatioByMoney;
                item.CloseTodayRatioByVolume = CloseTodayRatioByVolume;
                item.OpenRatioByMoney = OpenRatioByMoney;
                item.OpenRatioByVolume = OpenRatioByVolume;

                list.Add(item);
            }

            return new ResultInfo<List<ContractCommision>>(0, "OK", list);
        }

        /// <summary>
        /// 合约保证金查询
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg)
        {
            // Same caching rules as GetContractCommision but without a lock. marginDict is
            // concurrent, so parallel misses can each query the counter and the later write wins.
            // The query result is returned as is, error or not.
            if (arg == null)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "参数为空", null);
            }
            
            if (!String.IsNullOrWhiteSpace(arg.Symbol) && this.marginDict.ContainsKey(arg.Symbol))
            {
                var item = this.marginDict[arg.Symbol];
                return new ResultInfo<List<ContractMargin>>(0, "OK", new List<ContractMargin>() { item });
            }
            
            if (string.IsNullOrWhiteSpace(arg.Symbol) && this.marginDict.Count > 0)
            {
                return new ResultInfo<List<ContractMargin>>(0, "OK", this.marginDict.Values.ToList());
            }

            var margins = ReqQryContractMarginRate(arg);
            // Only a result with error number 0 and non-null data updates the cache.
            if (margins.ErrorNo == 0 && margins.Data != null)
            {
                foreach (var item in margins.Data)
                {
                    if (this.marginDict.ContainsKey(item.Symbol))
                    {
                        this.marginDict[item.Symbol] = item;
                    }
                    else
                    {
                        this.marginDict.TryAdd(item.Symbol, item);
                    }
                }
            }

            return margins;
        }

        /// <summary>
        /// The request is identical to the commission query, including service 16390; only the
        /// parse reads margin fields instead.
        /// </summary>
        private ResultInfo<List<ContractMargin>> ReqQryContractMarginRate(GetContractMarginArg arg)
        {
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = this.leftFillZeroAccount, FieldType = FixReqFieldType.String });
            if (!string.IsNullOrWhiteSpace(arg.Symbol))
            {
                if (!this.ContractDict.TryGetValue(arg.Symbol, out var contract))
                {
                    return new ResultInfo<List<ContractMargin>>(1, "根据匹配合约号获取市场失败", null);
                }

                Flight.Base.Exchange_F exchange = contract.Exchange;
                args.Add(new FixRequestField { FunctionCode = 599, Value = FixConvert.ToExchange(exchange), FieldType = FixReqFieldType.String });
                args.Add(new FixRequestField { FunctionCode = 719, Value = arg.Symbol, FieldType = FixReqFieldType.String });
            }
            args.Add(new FixRequestField { FunctionCode = 1717, Value = "0", FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16390, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<ContractMargin>>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseContractMarginRate(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Reads the long and short margin ratios, by money and by volume, for each row.
        /// </summary>
        private ResultInfo<List<ContractMargin>> ParseContractMarginRate(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<ContractMargin>>(-1, "返回内容没有合约手续费数据", null);
            }

            List<ContractMargin> list = new List<ContractMargin>();

            for (int i = 0; i < count; i++)
            {
                ContractMargin item = new ContractMargin();

                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                var exchange = FixConvert.GetExchange(buffer.ToString());

                var LongMarginRatioByMoney = FixDLLImport.Fix_GetDouble(sess, 1759, i);
                var LongMarginRatioByVolume = FixDLLImport.Fix_GetDouble(sess, 1760, i);
                var ShortMarginRatioByMoney = FixDLLImport.Fix_GetDouble(sess, 1790, i);
                var ShortMarginRatioByVolume = FixDLLImport.Fix_GetDouble(sess, 1794, i);

                // A row with all four ratios at zero fails the whole parse with -1, as for
                // commissions; a row with any non-zero ratio is kept.
                if(LongMarginRatioByMoney == 0 && LongMarginRatioByVolume == 0 && ShortMarginRatioByMoney == 0 && ShortMarginRatioByVolume == 0)
                {
                    return new ResultInfo<List<ContractMargin>>(-1, "顶点柜台没有设置该合约保证金率", null);
                }

                item.Symbol = symbol.ToString();
                item.Exchange = exchange;
                item.LongMarginRatioByMoney = LongMarginRatioByMoney;
                item.LongMarginRatioByVolume = LongMarginRatioByVolume;
                item.ShortMarginRatioByMoney = ShortMarginRatioByMoney;
                item.ShortMarginRatioByVolume = ShortMarginRatioByVolume;
                
                list.Add(item);
            }

            return new ResultInfo<List<ContractMargin>>(0, "OK", list);
        }

        /// <summary>
        /// 合约信息查询
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<List<Flight.Base.ContractInfo>> GetContractInfo(GetContractArg arg)
        {
            if (arg == null)
            {
                return new ResultInfo<List<Flight.Base.ContractInfo>>(-1, "参数为空", null);
            }
            
            // Under the ContractDict lock, a non-empty cache answers any request whose Exchange is
            // NONE with every cached contract, ignoring Symbol. Otherwise a cached Symbol returns
            // just that contract. Everything else, including any request naming an exchange, goes
            // to the counter.
            lock (this.ContractDict)
            {
                if (this.ContractDict.Count > 0&&arg.Exchange == Exchange_F.NONE)
                {
                    return new ResultInfo<List<Flight.Base.ContractInfo>>(0, "OK", this.ContractDict.Values.ToList());
                }

                if (!String.IsNullOrWhiteSpace(arg.Symbol) && this.ContractDict.ContainsKey(arg.Symbol))
                {
                    var contractInfo = this.ContractDict[arg.Symbol];
                    return new ResultInfo<List<Flight.Base.ContractInfo>>(0, "OK", new List<Flight.Base.ContractInfo>() { contractInfo });
                }
            }
            
            // The query runs outside the lock; ReqQryInstrument takes the lock again only to merge
            // its results.
            return this.ReqQryInstrument(arg);
        }

        /// <summary>
        /// Fetches every instrument for the account. It returns the whole fetched list, filtered
        /// only by product class and not narrowed by the request's Symbol or Exchange.
        /// </summary>
        private ResultInfo<List<Flight.Base.ContractInfo>> ReqQryInstrument(GetContractArg arg)
        {
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = this.leftFillZeroAccount, FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                // Service 16203 is also used by GetPreSettlementPriceBySymbol with extra filter
                // fields.
                var call = serviceCall.CallService(16203, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<Flight.Base.ContractInfo>>(call.ErrorNo, call.ErrorMsg, null);
                }

                var contracts = ParseInstrument(sess);

                if (contracts.IsError || contracts.Data == null)
                {
                    return new ResultInfo<List<Flight.Base.ContractInfo>>(contracts.ErrorNo, contracts.ErrorMsg, null);
                }

                // ProductClass 0 means no filter. ParseInstrument marks every row as Futures, so a
                // Futures filter keeps all rows and any other class leaves an empty list.
                if(arg.ProductClass !=0)
                {
                    contracts.Data = contracts.Data.FindAll(a => a.ProductClass == arg.ProductClass);
                }

                lock (this.ContractDict)
                {
                    foreach (var item in contracts.Data)
                    {
                        // Existing entries are kept, so a later query never replaces a cached
                        // contract; only new symbols are added.
                        if (!this.ContractDict.ContainsKey(item.Symbol))
                        {
                            this.ContractDict.Add(item.Symbol, item);
                        }
                    }
                }
                // The returned list includes symbols that were already cached, not just the newly
                // added ones.
                return contracts;


            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Maps each row still tradable to a ContractInfo: symbol, name, exchange, lots from field
        /// 1752, price step from field 594 and maximum order volume from field 686.
        /// </summary>
        private ResultInfo<List<Flight.Base.ContractInfo>> ParseInstrument(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<Flight.Base.ContractInfo>>(-1, "返回内容没有合约数据", null);
            }

            List<Flight.Base.ContractInfo> list = new List<Flight.Base.ContractInfo>();

            for (int i = 0; i < count; i++)
            {
                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                //最后交易日需要大于当前时间
                FixDLLImport.Fix_GetItem(sess, 590, buffer, 512, i);
                // Contracts whose last trading day (field 590, yyyy.MM.dd) is before now minus one
                // day are dropped. A contract ending yesterday parses to yesterday at midnight,
                // which is earlier than the same clock time yesterday except at exactly midnight,
                // so it is dropped; one ending today is kept. A date that does not parse keeps the
                // row.
                if (DateTime.TryParseExact(buffer.ToString(), "yyyy.MM.dd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime lastTradingDay))
                {
                    if (lastTradingDay.CompareTo(DateTime.Now.AddDays(-1)) < 0)
                    {
                        continue;
                    }
                }

                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();
                
                FixDLLImport.Fix_GetItem(sess, 722, buffer, 512, i);
                var contractName = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                var exchange = FixConvert.GetExchange(buffer.ToString());

                // The position parsers read the same field 1752 into a variable named volume and
                // use it as a factor in their price arithmetic.
                var lots = FixDLLImport.Fix_GetLong(sess, 1752, i);
                var pricStep = FixDLLImport.Fix_GetDouble(sess, 594, i);
                var MaxLimitOrderVolume = FixDLLImport.Fix_GetLong(sess, 686, i);
                var PriceRatio = FixDLLImport.Fix_GetLong(sess, 1755, i);

                FixDLLImport.Fix_GetItem(sess, 9020, buffer, 512, i);
                var todayMaxLimitOrderVolume = buffer.ToString();

                var model = new Flight.Base.ContractInfo
                {
                    Symbol = symbol,
                    ContractName = contractName,
                    Exchange = exchange,
                    Lots = lots,
                    PricStep = pricStep,
                    ProductClass = ProductClass.Futures,
                    MaxLimitOrderVolume = MaxLimitOrderVolume
                };

                list.Add(model);
            }

            return new ResultInfo<List<Flight.Base.ContractInfo>>(0, "OK", list);
        }

        /// <summary>
        /// 不用处理，资讯展示编辑的窗口
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<string>> GetNoticeInfo()
        {
            // Returns the single notice captured at login as a one-item list; an empty notice
            // gives -1 with no data.
            if(!string.IsNullOrEmpty(this.CompanyNotice))
            {
                List<string> list = new List<string>();
                list.Add(this.CompanyNotice);
                return new ResultInfo<List<string>>(0, "OK", list);
            }
            return new ResultInfo<List<string>>(-1, "暂时无数据", null);
        }

        /// <summary>
        /// 委托查询
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<OrderInfo>> GetOrderInfo()
        {
            // Queries all orders for the account with the external code; ParseOrderInfos is shared
            // with the order push callback.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 1021, Value = WBDM, FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16151, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<OrderInfo>>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseOrderInfos(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// 解析委托信息
        /// </summary>
        /// <param name="sess"></param>
        /// <returns></returns>
        private ResultInfo<List<OrderInfo>> ParseOrderInfos(int sess)
        {
            // No rows is not an error here: ErrorNo is 0 but Data is null, so every caller must
            // check Data for null.
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<OrderInfo>>(0, "返回内容没有数据", null);
            }

            List<OrderInfo> items = new List<OrderInfo>();
            for (int i = 0; i < count; i++)
            {
                StringBuilder buffer = new StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 681, buffer, 512, i);
                var orderLocalID = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 1716, buffer, 512, i);
                var modelCode = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 1261, buffer, 512, i);
                var actionCode = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 797, buffer, 512, i);
                var orderRef = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 755, buffer, 512, i);
                var OrderState = buffer.ToString();

                // The quantity field depends on order state: state W reads field 886, and any
                // other state reads field 684.
                var tradeSess = OrderState == "W" ? 886 : 684;
                var quantity = FixDLLImport.Fix_GetLong(sess, tradeSess, i);

                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                var exchange = FixConvert.GetExchange(buffer.ToString());

                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();

                var price = FixDLLImport.Fix_GetDouble(sess, 682, i);
                var filled = FixDLLImport.Fix_GetLong(sess, 528, i);

                FixDLLImport.Fix_GetItem(sess, 1718, buffer, 512, i);
                var offset = FixConvert.GetOffset(buffer.ToString(), exchange);

                FixDLLImport.Fix_GetItem(sess, 683, buffer, 512, i);
                var orderSide = FixConvert.GetOrderSide(buffer.ToString());

                FixDLLImport.Fix_GetItem(sess, 750, buffer, 512, i);
                var mainTime = buffer.ToString();

                //7107	TRADTM	委托时间
                FixDLLImport.Fix_GetItem(sess, 7107, buffer, 512, i);
                var orderDate = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 751, buffer, 512, i);
                var fallbackTime = buffer.ToString();
                // The time comes from field 750 and falls back to field 751 when 750 is blank; the
                // date from field 7107 is combined with it below.
                var orderTime = string.IsNullOrWhiteSpace(mainTime) ? fallbackTime : mainTime;

                var orderTimeResult = FixConvert.ConvertDateTime(orderDate, orderTime);

                FixDLLImport.Fix_GetItem(sess, 1681, buffer, 512, i);
                var priceType = FixConvert.GetOrderType(buffer.ToString());

                //备注（风管记录操作人）
                FixDLLImport.Fix_GetItem(sess, 1856, buffer, 512, i);
                var remark = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 753, buffer, 512, i);
                var statusMsg = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 830, buffer, 512, i);
                var cljg = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 1029, buffer, 512, i);
                var jyxwh = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 1030, buffer, 512, i);
                var wtxh = buffer.ToString();


                FixDLLImport.Fix_GetItem(sess, 1836, buffer, 512, i);
                var tradingDayStr = buffer.ToString();
                DateTime tradingDay;
                // The parse result is ignored. A trading day that does not parse leaves
                // DateTime.MinValue, the value TryParseExact assigns on failure.
                DateTime.TryParseExact(tradingDayStr, "yyyy.MM.dd",
                                        CultureInfo.CurrentCulture,
                                        DateTimeStyles.None,
                                        out tradingDay);


                // Status is derived from the status text, field 1029 and the order state together.
                var status = FixConvert.ConvertOrderStatus(statusMsg, jyxwh, OrderState);

                FixDLLImport.Fix_GetItem(sess, 1717, buffer, 512, i);
                var hedgeFlag = buffer.ToString();

                OrderInfo item = new OrderInfo();
                // CancelOrder and the order callback split this ID on '-' and need exactly three
                // parts.
                item.OrderID = FixConvert.BuildOrderID(orderLocalID, modelCode, exchange);
                item.Exchange = exchange;
                item.Symbol = symbol;

                item.Price = price;
                item.Quantity = quantity;
                item.Filled = filled;

                item.Offset = offset;
                item.OrderSide = orderSide;
                item.OrderTime = orderTimeResult;
                item.OrderType = priceType;
                item.Status = status;
                item.HedgeFlag = FixConvert.GetHedgeFlag(hedgeFlag);

                if (item.Status == OrderStatus.Rejected ||
                  item.Status == OrderStatus.AllCancelled)
                {
                    // Rejected and fully cancelled orders get a note: the field 830 text when
                    // present, otherwise field 1030.
                    item.Note = string.IsNullOrEmpty(cljg) ? wtxh : cljg;
                }

                // ConfirmID keeps the raw local ID. The source set next is U for IDs this instance
                // recorded in SendOrder and BEFORE for every other order, including orders placed
                // before a restart, because _orderList lives only in memory.
                item.ConfirmID = orderLocalID;

                //外单
                item.OrderSource = _orderList.Contains(item.OrderID) ? OrderSource.U : OrderSource.BEFORE;
                item.TradingDay = tradingDay;
                items.Add(item);
            }

            return new ResultInfo<List<OrderInfo>>(0, "OK", items);
        }

        public ResultInfo<List<PositionInfo>> GetPositionInfo(bool isNeedArbitrage)
        {
            // True returns positions grouped by combined symbol; false returns per-contract
            // positions enriched from the detail cache.
            if (isNeedArbitrage)
            {
                return GetCombinePositionInfo();
            }
            else
            {
                return GetPositionInfo();
            }
        }

        /// <summary>
        /// 查询持仓信息
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<PositionInfo>> GetPositionInfo()
        {
            // Queries with statistics mode 2 and then enriches the result from investorPositions.
            // The detail cache is loaded here only when empty, and the trade push clears it, so
            // the first position query after any fill reloads the details.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });

            /*持仓统计方式 1-不含组合持仓统计 2-含组合持仓统计*/
            args.Add(new FixRequestField { FunctionCode = 739, Value = "2", FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16154, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<PositionInfo>>(call.ErrorNo, call.ErrorMsg, null);
                }

                var ret = ParsePositionInfos(sess);
                // Errors, missing data and empty lists are returned as is, without loading
                // details.
                if (ret.IsError || ret.Data == null || ret.Data.Count == 0)
                {
                    return ret;
                }

                if (investorPositions == null || investorPositions.Count == 0)
                {
                    // ParsePositionInfoDetails reports no rows as -1, so a summary with positions
                    // but no detail rows fails the whole query here.
                    var detailCall = GetPositionAllDay();
                    if (detailCall.IsError)
                    {
                        return new ResultInfo<List<PositionInfo>>(detailCall.ErrorNo, detailCall.ErrorMsg, null);
                    }

                    this.investorPositions = detailCall.Data;
                }

                GetTodayPosition(ret.Data);

                // Runs after the summary parse, so the averaged detail price replaces the field
                // 1209 value that ParsePositionInfos set.
                GetHoldPositionPrice(ret.Data);
                return ret;
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// For each position, sums TodayPosition over detail rows with the same symbol and side
        /// that are flagged as today; for example, matching rows of 3 and 2 give TodayPositon 5.
        /// Positions with no match keep their value.
        /// </summary>
        private void GetTodayPosition(List<PositionInfo> positionInfos)
        {
            if (this.investorPositions == null)
            {
                return;
            }
            
            foreach (var pos in positionInfos)
            {
                var matchItem = this.investorPositions.Where(
                                                    s => s.Symbol == pos.Symbol &&
                                                    s.PosSide == pos.PosSide &&
                                                    s.IsTodayPosition
                                                    );
                if (matchItem != null && matchItem.Any())
                {
                    var todayPosition = matchItem.Sum(r => r.TodayPosition);
                    pos.TodayPositon = todayPosition;
                }
            }
        }

        /// <summary>
        /// Takes the plain mean of HoldAvgPrice across open detail rows with the same symbol and
        /// side, not weighted by lots; rows at 3400 and 3500 give 3450 whatever their sizes. Older
        /// rows carry the previous settlement price set in GetPositionAllDay.
        /// </summary>
        private void GetHoldPositionPrice(List<PositionInfo> positionInfos)
        {
            if (this.investorPositions == null)
            {
                return;
            }

            foreach (var pos in positionInfos)
            {
                var matchItem = this.investorPositions.Where(
                                                    s => s.Symbol == pos.Symbol &&
                                                    s.PosSide == pos.PosSide &&
                                                    !s.IsAlreadyClose
                                                    );
                if (matchItem != null && matchItem.Any())
                {
                    var holdAvgPrice = matchItem.Average(r => r.HoldAvgPrice);
                    pos.HoldAvgPrice = holdAvgPrice;
                }
            }
        }
        
        /// <summary>
        /// Turns summary rows into PositionInfo entries; an empty reply gives ErrorNo 0 with null
        /// data.
        /// </summary>
        private ResultInfo<List<PositionInfo>> ParsePositionInfos(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<PositionInfo>>(0, "返回内容没有数据", null);
            }

            List<PositionInfo> items = new List<PositionInfo>();
            for (int i = 0; i < count; i++)
            {
                var position = new PositionInfo();

                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);

                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                var exchange = FixConvert.GetExchange(buffer.ToString());

                // Field 1752 is the same value ParseInstrument stores as Lots, used below as a
                // factor in the price formulas.
                var volume = FixDLLImport.Fix_GetLong(sess, 1752, i);

                FixDLLImport.Fix_GetItem(sess, 683, buffer, 512, i);
                var posSide = FixConvert.GetPosSide(buffer.ToString());
                var initPosition = FixDLLImport.Fix_GetLong(sess, 1722, i);
                var todayLong = FixDLLImport.Fix_GetLong(sess, 684, i);
                var todayShort = FixDLLImport.Fix_GetLong(sess, 958, i);
                var totalPosition = FixDLLImport.Fix_GetLong(sess, 1807, i);
                var closeTdoayLongTrade = FixDLLImport.Fix_GetLong(sess, 724, i);

                //-1 为组合汇总信息
                var closeVloume = FixDLLImport.Fix_GetLong(sess, 757, i);

                // Only rows with a positive field 757 become positions. The inline note marks -1
                // as a combination summary row, and zero rows are skipped as well.
                if (closeVloume >= 1)
                {
                    var todayEnablePosition = FixDLLImport.Fix_GetLong(sess, 1460, i);
                    var frozenPossition = FixDLLImport.Fix_GetLong(sess, 1861, i);
                    var tdoayLongTradeFrozen = FixDLLImport.Fix_GetLong(sess, 1860, i);

                    var margin = FixDLLImport.Fix_GetDouble(sess, 1720, i);
                    var dropIncome = FixDLLImport.Fix_GetDouble(sess, 1773, i);

                    var dropIncomeClosed = FixDLLImport.Fix_GetDouble(sess, 1776, i);
                    var dropIncomeFloat = FixDLLImport.Fix_GetDouble(sess, 1774, i);

                    var holdAvgPrice = FixDLLImport.Fix_GetDouble(sess, 1209, i);
                    // Example: holdAvgPrice 3500, totalPosition 2, volume 10 and dropIncome 400
                    // give 3500 × 2 × 10 + 400 = 70400.
                    var marketValue = holdAvgPrice * totalPosition * volume + dropIncome;

                    var openAvgPrice = FixDLLImport.Fix_GetDouble(sess, 729, i);
                    double openPrice = 0;
                    int isShort = posSide == PosSide.Buy ? -1 : 1;
                    // Adjusts the open average by the per-unit floating income, subtracting it for
                    // buys and adding it for sells. For example, open 3500, dropIncome 2000, 2
                    // lots, volume 10 and Buy give 3500 + 2000 / 2 / 10 × -1 = 3400; a sell gives
                    // 3600. dropIncome is a double, so the divisions are floating point.
                    openPrice = openAvgPrice + (dropIncome / closeVloume / volume * isShort);


                    // Frozen, computed next, is the field 757 quantity minus field 1460; for
                    // example, 5 held with 3 available gives 2 frozen.
                    FixDLLImport.Fix_GetItem(sess, 724, buffer, 512, i);

                    //冻结量
                    var frozen = closeVloume - todayEnablePosition;

                    FixDLLImport.Fix_GetItem(sess, 1717, buffer, 512, i);
                    var hedgeFlag = buffer.ToString();

                    position.Symbol = symbol;
                    position.Exchange = exchange;
                    position.PosSide = posSide;
                    // Position is the field 757 quantity, the same value used as the row filter
                    // above.
                    position.Position = closeVloume;
                    position.Frozen = frozen;
                    position.Margin = margin;
                    position.TodayEnablePosition = frozenPossition;
                    position.DropIncomeFloat = dropIncome;
                    position.MarketValue = marketValue;
                    position.HoldAvgPrice = holdAvgPrice;
                    position.OpenAvgPrice = openPrice;
                    position.HedgeFlag = FixConvert.GetHedgeFlag(hedgeFlag);

                    items.Add(position);
                }
            }

            return new ResultInfo<List<PositionInfo>>(0, "OK", items);
        }

        /// <summary>
        /// 查询所有持仓信息
        /// </summary>
        /// <returns></returns>
        private ResultInfo<List<FixPositionInfoDetail>> GetPositionAllDay()
        {
            // Queries with mode 1 and returns per-trade detail rows. Each row not flagged as today
            // triggers one more instrument query for its previous settlement price, so n older
            // rows cost n further calls.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });

            /*持仓统计方式 1-不含组合持仓统计 2-含组合持仓统计*/
            args.Add(new FixRequestField { FunctionCode = 739, Value = "1", FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16154, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<FixPositionInfoDetail>>(call.ErrorNo, call.ErrorMsg, null);
                }

                var ret = ParsePositionInfoDetails(sess);
                // Settlement prices are looked up only when the detail parse succeeded.
                if (!ret.IsError && ret.Data != null)
                {
                    ret.Data.ForEach(r =>
                    {
                        if (!r.IsTodayPosition)
                        {

                            var priceCall = GetPreSettlementPriceBySymbol(r.Symbol);
                            if (priceCall.IsError)
                            {
                                // The return inside the ForEach lambda skips only this row, which
                                // keeps its field 1209 price.
                                return;
                            }
                            r.HoldAvgPrice = priceCall.Data;
                        }
                    });
                }
                return ret;

            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// 根据合约获取昨日结算价
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        private ResultInfo<double> GetPreSettlementPriceBySymbol(string symbol)
        {
            // Uses instrument service 16203 narrowed by symbol and reads field 813 of the first
            // row. No rows returns success with price 0, which GetPositionAllDay then stores as
            // the hold price.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 719, Value = symbol, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 739, Value = "1", FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 9020, Value = "0", FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16203, args, ref sess);

                if (call.IsError)
                {
                    return new ResultInfo<double>(call.ErrorNo, call.ErrorMsg, 0);
                }

                var count = FixDLLImport.Fix_GetCount(sess);
                if (count < 1)
                {
                    return new ResultInfo<double>(0, "返回内容没有数据", 0);
                }

                var preSetPrice = FixDLLImport.Fix_GetDouble(sess, 813, 0);

                return new ResultInfo<double>(0, "OK", preSetPrice);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Maps each detail row to a FixPositionInfoDetail. An empty reply gives -1, unlike the
        /// summary parser, which returns 0.
        /// </summary>
        private ResultInfo<List<FixPositionInfoDetail>> ParsePositionInfoDetails(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<FixPositionInfoDetail>>(-1, "返回内容没有数据", null);
            }

            List<FixPositionInfoDetail> items = new List<FixPositionInfoDetail>();

            for (int i = 0; i < count; i++)
            {
                FixPositionInfoDetail positionDetail = new FixPositionInfoDetail();

                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 603, buffer, 512, i);
                var openDate = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 522, buffer, 512, i);
                var tradeID = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 683, buffer, 512, i);
                var posSide = FixConvert.GetPosSide(buffer.ToString());

                var totalPosition = FixDLLImport.Fix_GetLong(sess, 1807, i);

                var closeTdoayLongTrade = FixDLLImport.Fix_GetLong(sess, 724, i);

                // A row counts as today whenever field 1807 is non-zero.
                var isToday = (totalPosition == 0 ? false : true);

                // 已平仓量是开仓量与持仓量的差值
                var totalOpenPosition = totalPosition + closeTdoayLongTrade;

                // The Position stored below is totalOpenPosition, for example 1807 = 3 plus 724 =
                // 2 gives 5. TodayPosition takes this field 757 value.
                var closeVloume = FixDLLImport.Fix_GetLong(sess, 757, i);

                var holdAvgPrice = FixDLLImport.Fix_GetDouble(sess, 1209, i);

                var todayLong = FixDLLImport.Fix_GetLong(sess, 1460, i);
                var todayShort = FixDLLImport.Fix_GetLong(sess, 684, i);
                // When both fields are zero the row is marked closed, and GetHoldPositionPrice
                // leaves it out of the average.
                if (todayLong == 0 && todayShort == 0)
                {
                    positionDetail.IsAlreadyClose = true;
                }

                positionDetail.Symbol = symbol;
                positionDetail.PosSide = posSide;
                positionDetail.Position = totalOpenPosition;
                positionDetail.OpenDate = openDate;
                positionDetail.TradeID = tradeID;
                positionDetail.HoldAvgPrice = holdAvgPrice;
                // Open and hold prices both start from field 1209; for older rows
                // GetPositionAllDay later replaces only the hold price.
                positionDetail.OpenAvgPrice = holdAvgPrice;
                positionDetail.TodayPosition = closeVloume;
                positionDetail.IsTodayPosition = isToday;

                items.Add(positionDetail);
            }

            return new ResultInfo<List<FixPositionInfoDetail>>(0, "OK", items);
        }

        private ResultInfo<List<PositionInfo>> GetCombinePositionInfo()
        {
            // Mode 0 returns leg rows carrying their combined symbol, which
            // ParseCombinePositionInfos folds together.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });

            /*持仓统计方式 1-不含组合持仓统计 2-含组合持仓统计*/
            args.Add(new FixRequestField { FunctionCode = 739, Value = "0", FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16154, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<PositionInfo>>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseCombinePositionInfos(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Folds leg rows into one position per combined symbol and leg-derived side. A row is
        /// skipped when field 1060 is empty, when the normalised combined symbol is not in
        /// ContractDict, or when field 757 is below 1, so contracts must be loaded first. Frozen is
        /// computed at the end from handCommissionList.
        /// </summary>
        private ResultInfo<List<PositionInfo>> ParseCombinePositionInfos(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<PositionInfo>>(0, "返回内容没有数据", null);
            }

            List<PositionInfo> items = new List<PositionInfo>();
            // For each (trade ID, combined symbol, side) key, keeps the largest
            // close-minus-available count among that trade's legs.
            List<Tuple<string, string, PosSide, int>> handCommissionList = new List<Tuple<string, string, PosSide, int>>();

            for (int i = 0; i < count; i++)
            {
                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 1060, buffer, 512, i);
                var zhSymbol = buffer.ToString();

                if (string.IsNullOrEmpty(zhSymbol))
                {
                    continue;
                }

                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                var exchange = FixConvert.GetExchange(buffer.ToString());

                // Normalised to the exchange's symbol form before the ContractDict lookup and
                // before grouping.
                zhSymbol = FixConvert.ConvertToExchangeSymbol(zhSymbol, exchange);

                if (!this.ContractDict.TryGetValue(zhSymbol, out var contractInfo))
                {
                    continue;
                }

                //-1 为组合汇总信息
                var closeVloume = FixDLLImport.Fix_GetLong(sess, 757, i);

                if (closeVloume < 1)
                {
                    continue;
                }

                FixDLLImport.Fix_GetItem(sess, 683, buffer, 512, i);
                var posSide = FixConvert.GetPosSide(buffer.ToString());

                var closeTdoayLongTrade = FixDLLImport.Fix_GetLong(sess, 1460, i);

                var margin = FixDLLImport.Fix_GetDouble(sess, 1720, i);

                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();

                var volume = FixDLLImport.Fix_GetLong(sess, 1752, i);

                var dropIncome = FixDLLImport.Fix_GetDouble(sess, 1773, i);

                var openAvgPrice = FixDLLImport.Fix_GetDouble(sess, 729, i);

                double floatDropincome = 0;
                int isShort = posSide == PosSide.Buy ? -1 : 1;
                // Same per-unit adjustment as ParsePositionInfos: open 3500, income 2000, 2 lots,
                // volume 10 and Buy give 3400.
                floatDropincome = openAvgPrice + dropIncome / closeVloume / volume * isShort;

                FixDLLImport.Fix_GetItem(sess, 1717, buffer, 512, i);
                var hedgeFlag = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 889, buffer, 512, i);
                var tradeID = buffer.ToString();

                // For example, field 757 = 5 and field 1460 = 3 give tempClose 2.
                var tempClose = closeVloume - closeTdoayLongTrade;

                var BuyOrSell = FixConvert.GetLegID(zhSymbol, symbol);
                var zhPosSide = FixConvert.GetLegPosSide(zhSymbol, symbol, posSide);
                // Only one entry per key survives, holding the larger count; legs of one trade
                // with 2 and 3 leave 3.
                var cTuple = handCommissionList.Find(r => r.Item1 == tradeID && r.Item2 == zhSymbol && r.Item3 == zhPosSide);
                if (cTuple != null)
                {
                    if (cTuple.Item4 < tempClose)
                    {
                        handCommissionList.Remove(cTuple);
                        handCommissionList.Add(new Tuple<string, string, PosSide, int>(tradeID, zhSymbol, zhPosSide, tempClose));
                    }
                }
                else
                {
                    handCommissionList.Add(new Tuple<string, string, PosSide, int>(tradeID, zhSymbol, zhPosSide, tempClose));
                }

                // Merges into an existing combined position with the same symbol and the same
                // leg-derived side.
                var pSymbol = items.Find(r => r.Symbol == zhSymbol && FixConvert.GetLegPosSide(zhSymbol, symbol, posSide) == r.PosSide);
                if (pSymbol != null)
                {
                    int legSign = BuyOrSell == 0 ? 1 : -1;
                    var oldPosition = pSymbol.Position;
                    if (pSymbol.PosSide == posSide)
                    {
                        pSymbol.Position = pSymbol.Position + closeVloume;
                    }
                    // PriceDiff becomes a position-weighted average, with leg ID 0 counting
                    // positive and any other leg ID negative. For example, 10 over 2 lots plus a
                    // same-side leg at 12 over 3 lots gives Position 5 and (10 × 2 + 12 × 3) / 5 =
                    // 11.2. When the leg's own side differs, Position does not grow and the sum is
                    // divided by the unchanged count.
                    pSymbol.PriceDiff = ((pSymbol.PriceDiff * oldPosition) + (legSign * floatDropincome * closeVloume)) / (pSymbol.Position);
                    pSymbol.Margin = pSymbol.Margin + margin;
                    pSymbol.DropIncomeFloat = pSymbol.DropIncomeFloat + dropIncome;
                }
                else
                {
                    PositionInfo newPosition = new PositionInfo();
                    newPosition.Symbol = zhSymbol;
                    newPosition.Exchange = exchange;

                    newPosition.PosSide = FixConvert.GetLegPosSide(zhSymbol, symbol, posSide);
                    newPosition.Position = closeVloume;
                    newPosition.Margin = margin;

                    newPosition.HedgeFlag = FixConvert.GetHedgeFlag(hedgeFlag);
                    newPosition.DropIncomeFloat = dropIncome;
                    // A new position starts with the leg's adjusted price, negated when the leg ID
                    // is not 0.
                    newPosition.PriceDiff = BuyOrSell == 0 ? floatDropincome : -floatDropincome;
                    items.Add(newPosition);
                }
            }

            foreach (var pos in items)
            {
                var phandList = handCommissionList.FindAll(r => r.Item2 == pos.Symbol && r.Item3 == pos.PosSide);
                if (phandList.Any())
                {
                    // Frozen is the sum of the kept counts for this symbol and side, capped at
                    // Position; for example, counts 3 and 4 with Position 5 give 5.
                    pos.Frozen = Math.Min(pos.Position, phandList.Sum(r => r.Item4));
                }
            }

            return new ResultInfo<List<PositionInfo>>(0, "OK", items);
        }

        /// <summary>
        /// 查询持仓明细
        /// </summary>
        /// <param name="isNeedArbitrage"></param>
        /// <returns></returns>
        public ResultInfo<List<PositionDetail>> GetPositionDetail(bool isNeedArbitrage)
        {
            // Queries with mode 0, as the combined positions do, and maps rows with a positive
            // field 757 to PositionDetail entries.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });

            /*持仓统计方式 1-不含组合持仓统计 2-含组合持仓统计*/
            args.Add(new FixRequestField { FunctionCode = 739, Value = "0", FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16154, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<PositionDetail>>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParsePositionDetails(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// An empty reply gives -1 here, while the summary and trade parsers return 0 with null
        /// data.
        /// </summary>
        private ResultInfo<List<PositionDetail>> ParsePositionDetails(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<PositionDetail>>(-1, "返回内容没有数据", null);
            }

            List<PositionDetail> items = new List<PositionDetail>();

            for (int i = 0; i < count; i++)
            {
                PositionDetail positionDetail = new PositionDetail();


                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 603, buffer, 512, i);
                var openDate = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 522, buffer, 512, i);
                var tradeID = buffer.ToString();

                FixDLLImport.Fix_GetItem(sess, 683, buffer, 512, i);
                var posSide = FixConvert.GetPosSide(buffer.ToString());

                //-1 为组合汇总信息
                var closeVloume = FixDLLImport.Fix_GetLong(sess, 757, i);

                if (closeVloume > 0)
                {
                    var margin = FixDLLImport.Fix_GetDouble(sess, 1720, i);

                    var holdAvgPrice = FixDLLImport.Fix_GetDouble(sess, 1209, i);

                    var todayEnablePosition = FixDLLImport.Fix_GetLong(sess, 1460, i);

                    FixDLLImport.Fix_GetItem(sess, 1717, buffer, 512, i);
                    var hedgeFlag = buffer.ToString();

                    positionDetail.Symbol = symbol;
                    positionDetail.PosSide = posSide;
                    positionDetail.Volume = closeVloume;
                    // Convert.ToDateTime parses field 603 with the current culture and throws on
                    // text it cannot read, which ends the whole call.
                    positionDetail.OpenDate = Convert.ToDateTime(openDate);
                    positionDetail.ExecutionID = tradeID;
                    positionDetail.OpenPrice = holdAvgPrice;
                    positionDetail.Margin = margin;
                    positionDetail.HedgeFlag = FixConvert.GetHedgeFlag(hedgeFlag);
                    items.Add(positionDetail);
                }
            }

            return new ResultInfo<List<PositionDetail>>(0, "OK", items);
        }

        /// <summary>
        /// 成交信息
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<TransactionInfo>> GetTransactionInfo()
        {
            // Service 16161 with the external code returns trades; ParseTradeInfos is shared with
            // the trade push callback.
            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });

            args.Add(new FixRequestField { FunctionCode = 1021, Value = WBDM, FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16161, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<TransactionInfo>>(call.ErrorNo, call.ErrorMsg, null);
                }

                var item = ParseTradeInfos(sess);
                return item;

            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// An empty reply gives ErrorNo 0 with null data, which the trade callback logs as a push
        /// with no content.
        /// </summary>
        private ResultInfo<List<TransactionInfo>> ParseTradeInfos(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<List<TransactionInfo>>(0, "返回内容没有数据", null);
            }

            List<TransactionInfo> items = new List<TransactionInfo>();

            for (int i = 0; i < count; i++)
            {
                StringBuilder buffer = new StringBuilder(512);
                //交易所返回回来的
                FixDLLImport.Fix_GetItem(sess, 522, buffer, 512, i);
                var tradeNo = buffer.ToString();

                //末梢编号
                FixDLLImport.Fix_GetItem(sess, 681, buffer, 512, i);
                var orderLocalID = buffer.ToString();

                //交易模块号
                FixDLLImport.Fix_GetItem(sess, 1716, buffer, 512, i);
                var modelCode = buffer.ToString();

                //委托状态
                FixDLLImport.Fix_GetItem(sess, 1261, buffer, 512, i);
                var bsStatus = buffer.ToString();

                //交易所
                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                var exchange = FixConvert.GetExchange(buffer.ToString());

                //证券代码
                FixDLLImport.Fix_GetItem(sess, 719, buffer, 512, i);
                var symbol = buffer.ToString();

                //开平
                FixDLLImport.Fix_GetItem(sess, 1718, buffer, 512, i);
                var offset = FixConvert.GetOffset(buffer.ToString(), exchange);

                //买卖方向
                FixDLLImport.Fix_GetItem(sess, 683, buffer, 512, i);
                var orderSide = FixConvert.GetOrderSide(buffer.ToString());

                //价格
                var price = FixDLLImport.Fix_GetDouble(sess, 525, i);

                //数量
                var quantity = FixDLLImport.Fix_GetLong(sess, 528, i);

                //成交日期
                FixDLLImport.Fix_GetItem(sess, 526, buffer, 512, i);
                var dateStr = buffer.ToString();

                //成交时间
                FixDLLImport.Fix_GetItem(sess, 527, buffer, 512, i);
                var timeStr = buffer.ToString();

                // Date from field 526 and time from field 527 are combined into one timestamp.
                var tradeTime = FixConvert.ConvertDateTime(dateStr, timeStr);

                //手续费
                var commission = FixDLLImport.Fix_GetDouble(sess, 1234, i);

                //平仓盈亏
                var profit = FixDLLImport.Fix_GetDouble(sess, 1776, i);

                FixDLLImport.Fix_GetItem(sess, 1855, buffer, 512, i);
                var insertDate = buffer.ToString();

                //备注
                FixDLLImport.Fix_GetItem(sess, 1856, buffer, 512, i);
                var log = buffer.ToString();

                //交易类别
                FixDLLImport.Fix_GetItem(sess, 1717, buffer, 512, i);
                var hedgeFlag = buffer.ToString();

                TransactionInfo item = new TransactionInfo();
                // The exchange trade number is trimmed of surrounding spaces before use as
                // ExecutionID.
                item.ExecutionID = tradeNo.Trim();
                // Joined by hand as localID-tradeCode-ExchangeName, the three-part shape that
                // CancelOrder and the order callback split on '-'.
                item.OrderID = orderLocalID + "-" + modelCode + "-" + exchange.ToString();
                item.Exchange = exchange;
                item.Symbol = symbol;
                item.Offset = offset;
                item.OrderSide = orderSide;
                item.Price = price;
                item.Volume = quantity;
                item.ExecutionTime = tradeTime;
                // ConfirmID takes the trimmed field 1261 value.
                item.ConfirmID = bsStatus.Trim();

                //手续费
                item.Fee = commission;
                //平仓盈亏
                item.CloseProfit = profit;
                //组合套利
                item.HedgeFlag = FixConvert.GetHedgeFlag(hedgeFlag);

                items.Add(item);
            }

            return new ResultInfo<List<TransactionInfo>>(0, "OK", items);
        }

        /// <summary>
        /// 修改资金密码
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg)
        {
            // Service 11010 with operation flag 0 in field 735. Unlike ModifyUserPassword, this
            // does not update AdapterCfg.Password.
            var args = new List<FixRequestField>();
            /*账户*/
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            /*登录方式：0-密码登录*/
            args.Add(new FixRequestField { FunctionCode = 781, Value = 0, FieldType = FixReqFieldType.Int });
            /*原密码*/
            args.Add(new FixRequestField { FunctionCode = 631, Value = arg.OldPassword, FieldType = FixReqFieldType.String });
            /*新密码*/
            args.Add(new FixRequestField { FunctionCode = 640, Value = arg.NewPassword, FieldType = FixReqFieldType.String });
            /*操作标记: 0-资金密码 1-交易密码*/
            args.Add(new FixRequestField { FunctionCode = 735, Value = 0, FieldType = FixReqFieldType.Int });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(11010, args, ref sess);
                if (call.IsError)
                {
                    // The counter's error number and message are passed through.
                    return new ResultInfo<List<TransactionInfo>>(call.ErrorNo, call.ErrorMsg, null);
                }

                return new ResultInfo(0, "OK");
            }
            finally
            {

                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Same service with flag 1. On success the new password is copied into
        /// AdapterCfg.Password, which SendOrder and CancelOrder send as field 598 and ReqUserLogin
        /// uses on the next login.
        /// </summary>
        public ResultInfo ModifyUserPassword(ModifyPasswordArg arg)
        {
            var args = new List<FixRequestField>();
            /*账户*/
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            /*登录方式：0-密码登录*/
            args.Add(new FixRequestField { FunctionCode = 781, Value = 0, FieldType = FixReqFieldType.Int });
            /*原密码*/
            args.Add(new FixRequestField { FunctionCode = 631, Value = arg.OldPassword, FieldType = FixReqFieldType.String });
            /*新密码*/
            args.Add(new FixRequestField { FunctionCode = 640, Value = arg.NewPassword, FieldType = FixReqFieldType.String });
            /*操作标记: 0-资金密码 1-交易密码*/
            args.Add(new FixRequestField { FunctionCode = 735, Value = 1, FieldType = FixReqFieldType.Int });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(11010, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<List<TransactionInfo>>(call.ErrorNo, call.ErrorMsg, null);
                }

                AdapterCfg.Password = arg.NewPassword;

                return new ResultInfo(0, "OK");

            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// 下单方法
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<string> SendOrder(SendOrderArg arg)
        {
            // The exchange string from ToExchange goes into field 599 and is also the key for
            // exchangeTradeNoDict, so it must match the string ParseTradeNo stored for that
            // exchange.
            var args = new List<FixRequestField>();
            //账户
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            //外部编码
            args.Add(new FixRequestField { FunctionCode = 1021, Value = WBDM, FieldType = FixReqFieldType.String });
            //交易所
            var exchange = FixConvert.ToExchange(arg.Exchange);
            args.Add(new FixRequestField { FunctionCode = 599, Value = exchange, FieldType = FixReqFieldType.String });

            //交易编码
            if (this.exchangeTradeNoDict.TryGetValue(exchange, out var exchangeTradeNo))
            {
                args.Add(new FixRequestField { FunctionCode = 1716, Value = exchangeTradeNo, FieldType = FixReqFieldType.String });
            }
            else
            {
                // No request is sent when Init did not load a trade code for this exchange.
                return new ResultInfo<string>(-1, "当前账户无对应市场的交易编码", null);
            }

            //操作口令
            args.Add(new FixRequestField { FunctionCode = 598, Value = this.AdapterCfg.Password, FieldType = FixReqFieldType.String });

            //价格类型1-提价 2-限价
            if (arg.OrderType == OrderType.MKT)
            {
                // Market orders send price type 2 with a zero price as an integer field. Limit
                // orders send the price as a double, and their price type is added below: 4 for a
                // combined symbol, 1 for a single contract.
                args.Add(new FixRequestField { FunctionCode = 1681, Value = "2", FieldType = FixReqFieldType.String });
                //市价委托顶点的限价为0
                args.Add(new FixRequestField { FunctionCode = 682, Value = 0, FieldType = FixReqFieldType.Int });
            }
            else
            {
                args.Add(new FixRequestField { FunctionCode = 682, Value = arg.Price, FieldType = FixReqFieldType.Double });
            }

            //数量
            args.Add(new FixRequestField { FunctionCode = 684, Value = arg.Quantity, FieldType = FixReqFieldType.Int });
            // ToHedeFlag converts the caller's hedge flag into the counter's field 1717 value.
            args.Add(new FixRequestField { FunctionCode = 1717, Value = FixConvert.ToHedeFlag(arg.HedgeFlag), FieldType = FixReqFieldType.String });
            //买卖方向
            var side = arg.OrderSide == OrderSide.Buy ? "1" : "2";
            // Only Buy maps to 1; every other side is sent as 2.
            args.Add(new FixRequestField { FunctionCode = 683, Value = side, FieldType = FixReqFieldType.String });
            //开平标志
            var offset = FixConvert.ToOffset(arg.Offset);
            args.Add(new FixRequestField { FunctionCode = 1718, Value = offset, FieldType = FixReqFieldType.String });
            
            args.Add(new FixRequestField { FunctionCode = 665, Value = FixConvert.ToOrderCommand(arg.OrderCommand), FieldType = FixReqFieldType.String });//顶价追价标识  需求加入
            //统计方案为逐日
            args.Add(new FixRequestField { FunctionCode = 1858, Value = 1, FieldType = FixReqFieldType.Int });

            // Interlocked.Increment gives each order a distinct reference even when orders are
            // sent from several threads.
            int reqNo = Interlocked.Increment(ref requestID);
            args.Add(new FixRequestField { FunctionCode = 797, Value = reqNo.ToString(), FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {

                ResultInfo call;
                // Combined symbols go to service 16116 with the symbol in field 1060 and field
                // 1842 set to 0. Single contracts go to service 16150 with the symbol in field
                // 719.
                if (ArbitrageHelper.IsCombineSymbol(arg.Symbol))
                {
                    args.Add(new FixRequestField { FunctionCode = 1060, Value = arg.Symbol, FieldType = FixReqFieldType.String });
                    if (arg.OrderType != OrderType.MKT)
                    {
                        args.Add(new FixRequestField { FunctionCode = 1681, Value = "4", FieldType = FixReqFieldType.String });
                    }
                    //立即执行
                    args.Add(new FixRequestField { FunctionCode = 1842, Value = "0", FieldType = FixReqFieldType.String });
                    call = serviceCall.CallService(16116, args, ref sess);
                }
                else
                {
                    //合约代码
                    args.Add(new FixRequestField { FunctionCode = 719, Value = arg.Symbol, FieldType = FixReqFieldType.String });
                    if (arg.OrderType != OrderType.MKT)
                    {
                        args.Add(new FixRequestField { FunctionCode = 1681, Value = "1", FieldType = FixReqFieldType.String });
                    }
                    call = serviceCall.CallService(16150, args, ref sess);
                }

                if (call.IsError)
                {
                    return new ResultInfo<string>(call.ErrorNo, call.ErrorMsg, null);
                }


                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                FixDLLImport.Fix_GetItem(sess, 681, buffer, 512, -1);
                // The ID is rebuilt from field 681 of the reply, the trade code sent and the
                // caller's exchange. It is recorded so ParseOrderInfos marks later reports of this
                // order as U.
                var orderID = FixConvert.BuildOrderID(buffer.ToString(), exchangeTradeNo, arg.Exchange);

                //记录当前用户的委托列表
                this._orderList.Add(orderID);

                return new ResultInfo<string>(0, "OK", orderID);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// 撤销委托
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo CancelOrder(CancelOrderArg arg)
        {
            // Expects a three-part ID: part 0 is the local ID for field 681, part 1 the trade code
            // for field 1716, and part 2 an Exchange_F name. Any other part count fails before a
            // request is sent.
            var orderIDs = arg.OrderID.Split('-');
            if (orderIDs.Length != 3)
            {
                return new ResultInfo(-1, "撤单委托编号错误");
            }

            var args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 681, Value = orderIDs[0], FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 1716, Value = orderIDs[1], FieldType = FixReqFieldType.String });
            Exchange_F exchange;
            // If the third part is not an Exchange_F name, field 599 is left out and the request
            // goes without an exchange.
            if (Enum.TryParse(orderIDs[2], out exchange))
            {
                args.Add(new FixRequestField { FunctionCode = 599, Value = FixConvert.ToExchange(exchange), FieldType = FixReqFieldType.String });
            }
            // The stored password is sent, so a cancel after ModifyUserPassword uses the new one.
            args.Add(new FixRequestField { FunctionCode = 598, Value = AdapterCfg.Password, FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                ResultInfo call;
                // The combined check uses arg.Symbol, so the caller must pass the symbol used for
                // the order to reach service 16117 instead of 16153.
                if (ArbitrageHelper.IsCombineSymbol(arg.Symbol))
                {
                    call = serviceCall.CallService(16117, args, ref sess);
                }
                else
                {
                    call = serviceCall.CallService(16153, args, ref sess);
                }

                if (call.IsError)
                {
                    return new ResultInfo<string>(call.ErrorNo, call.ErrorMsg, null);
                }

                // Blocks the caller for half a second after a successful cancel before returning.
                Task.Delay(500).Wait();

                return new ResultInfo(0, "OK");
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// 订阅回调-委托回报
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sess"></param>
        /// <param name="nSubs"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool OnSubscribeOrder_CallBack(int conn, int sess, int nSubs, IntPtr data)
        {
            var callBack = ParseOrderInfos(sess);
            if (callBack.IsError || callBack.Data == null)
            {
                return false;
            }

            foreach (var item in callBack.Data)
            {
                // Orders whose ID does not split into three parts are dropped without notice.
                var orderIDs = item.OrderID.Split('-');
                if (orderIDs.Length != 3)
                {
                    continue;
                }
                // For a fully cancelled order, a full GetOrderInfo query runs and the price is
                // copied from the first queried order with the same local ID. Each cancelled item
                // in a push therefore costs one complete order query.
                if (item.Status == OrderStatus.AllCancelled)
                {
                    var retQueryTrade = this.GetOrderInfo();
                    if (!retQueryTrade.IsError && retQueryTrade.Data != null && callBack.Data.Any())
                    {
                        var retOrder = retQueryTrade.Data.Where(r =>
                        {
                            var tempOrder = r.OrderID.Split('-');
                            if (tempOrder.Length != 3)
                            {
                                return false;
                            }
                            if (tempOrder[0] != orderIDs[0])
                            {
                                return false;
                            }
                            return true;
                        });

                        if (retOrder != null && retOrder.Any())
                        {
                            item.Price = retOrder.First().Price;
                        }
                    }
                }

                // Detailed report logging happens only for inner users.
                if(AdapterCfg.IsInnerUser)
                {
                    Privotec.Util.LogHelper.Trade.LogInfo(string.Format("顶点委托回报Symbol：{0}，Price：{1}，Quantity：{2}，Filled：{3}，Offset：{4}，OrderID：{5}，OrderSide：{6}，OrderTime：{7}，OrderType：{8}，Status：{9}",
                                                                        item.Symbol, item.Price, item.Quantity, item.Filled, item.Offset, item.OrderID, item.OrderSide, item.OrderTime, item.OrderType, item.Status));
                }
                this.OnOrderChanged?.Invoke(item);
            }

            return true;
        }

        /// <summary>
        /// 订阅回调-成交回报
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sess"></param>
        /// <param name="nSubs"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool OnSubscribeTrade_CallBack(int conn, int sess, int nSubs, IntPtr data)
        {
            try
            {
                if(this.investorPositions != null)
                {
                    this.investorPositions.Clear();
                }
                var callBackTrade = ParseTradeInfos(sess);
                if (callBackTrade.IsError || callBackTrade.Data == null)
                {
                    // Logs separate messages for a push with no content and for a parse error,
                    // both only for inner users.
                    if (callBackTrade.Data == null)
                    {
                        if (AdapterCfg.IsInnerUser)
                        {
                            Privotec.Util.LogHelper.Trade.LogInfo("顶点成交回报解析无内容");
                        }
                    }
                    else if (AdapterCfg.IsInnerUser)
                    {
                        Privotec.Util.LogHelper.Trade.LogInfo("顶点成交回报解析错误");
                    }

                    return false;
                }

                foreach (var item in callBackTrade.Data)
                {
                    if(AdapterCfg.IsInnerUser)
                    {
                        Privotec.Util.LogHelper.Trade.LogInfo(string.Format("顶点成交回报ExecutionID：{0}，OrderID：{1}，Exchange：{2}，Symbol：{3}，Volume：{4}，Price：{5}，ExecutionTime：{6}，OrderSide：{7}，Offset：{8}",
                                                                        item.ExecutionID, item.OrderID, item.Exchange, item.Symbol, item.Volume, item.Price, item.ExecutionTime, item.OrderSide, item.Offset));
                    }

                    this.OnTransactionChanged?.Invoke(item);
                }
            }
            catch (Exception ex)
            {
                Privotec.Util.LogHelper.Trade.LogError(ex.ToString());
                throw ex;
            }

            return true;
        }


        /// <summary>
        /// 订阅回调-连接状态回报
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="nEvent"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool OnSubscribeConnect_CallBack(int conn, int nEvent, IntPtr data)
        {
            // Once Dispose has started, every event is ignored and false is returned.
            if (isDisposing) return false;
            switch (nEvent)
            {
                // Event 0 is a reconnection. Subscriptions are set up again through
                // SubCallbackForConnectAgain, and OnConnected is raised only when that returns
                // error number 0.
                case 0://TrdeDefine.FIX_EVENT_CONNECTED
                    Privotec.Util.LogHelper.Trade.LogError("顶点断线已经连接上");

                    if (this.serviceCall.SubCallbackForConnectAgain().ErrorNo == 0)//重连时需单独进行回报订阅。
                    {
                        OnConnected?.Invoke(this.AdapterCfg.Address);
                    }
                    break;
                case 1://TrdeDefine.FIX_EVENT_DISCONNECTED
                    Privotec.Util.LogHelper.Trade.LogError("顶点连接已经中断");

                    // Outside trading hours the adapter disposes itself on a thread-pool task
                    // instead of this callback's thread and raises OnError with DisConnectExit.
                    // During trading hours only OnDisConnected is raised.
                    if (TradeTime.AfterHours())
                    {
                        Task.Run(() =>
                        {
                            this.Dispose();
                        });
                        this.OnError?.Invoke(TradeErrorType.DisConnectExit, "休市期间不支持重连，请断开重新连接");
                    }
                    else
                    {
                        this.OnDisConnected?.Invoke(this.AdapterCfg.Address);
                    }
                    break;
            }
            // Any other event number falls through the switch and still returns true.
            return true;
        }


        /// <summary>
        /// 结算单信息查询
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg)
        {
            List<FixRequestField> args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });//账号
            DateTime dt;
            string begin = string.Empty, end = string.Empty;
            // Type 1 asks for a month: TradingDay's string form must be yyyyMM, and the range sent
            // is yyyy.MM.01 to yyyy.MM.31 for every month. Any other type is a single day in
            // yyyyMMdd form, sent as the same date at both ends.
            if (arg.SettlementType == 1)
            {
                //月份
                if (!DateTime.TryParseExact(arg.TradingDay.ToString(),
                                            "yyyyMM",
                                             CultureInfo.CurrentCulture,
                                            DateTimeStyles.None,
                                             out dt))
                {
                    return new ResultInfo<string>(1, "时间转换失败", null);
                }
                begin = dt.ToString("yyyy.MM") + ".01";
                end = dt.ToString("yyyy.MM") + ".31";
            }
            else
            {
                //日期
                if (!DateTime.TryParseExact(arg.TradingDay.ToString(),
                                    "yyyyMMdd",
                                     CultureInfo.CurrentCulture,
                                    DateTimeStyles.None,
                                     out dt))
                {
                    return new ResultInfo<string>(1, "时间转换失败", null);
                }

                begin = dt.ToString("yyyy.MM.dd");
                end = dt.ToString("yyyy.MM.dd");
            }

            // Begin goes in field 618 and end in field 590 for service 16169.
            args.Add(new FixRequestField { FunctionCode = 618, Value = begin, FieldType = FixReqFieldType.String });
            args.Add(new FixRequestField { FunctionCode = 590, Value = end, FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16169, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<string>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseSettlementInfo(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }

        }

        /// <summary>
        /// Joins field 1777 from every row, one line each, into the returned text, reusing one
        /// 1024-character buffer. No rows gives ErrorNo 0 with null text.
        /// </summary>
        private ResultInfo<string> ParseSettlementInfo(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<string>(0, "返回内容没有数据", null);
            }

            System.Text.StringBuilder buffer = new StringBuilder(1024);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                FixDLLImport.Fix_GetItem(sess, 1777, buffer, 1024, i);
                var content = buffer.ToString();
                sb.AppendLine(content);
            }

            return new ResultInfo<string>(0, "OK", sb.ToString());
        }

        public ResultInfo<InvestorInfo> GetInvestorInfo()
        {
            List<FixRequestField> args = new List<FixRequestField>();
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });//账号

            var sess = 0;
            try
            {
                // Service 14011 returns the investor record for the padded account.
                var call = serviceCall.CallService(14011, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<InvestorInfo>(call.ErrorNo, call.ErrorMsg, null);
                }

                return ParseInvestorInfo(sess);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }

        }

        /// <summary>
        /// 解析投资者信息
        /// </summary>
        /// <param name="sess"></param>
        /// <returns></returns>
        private ResultInfo<InvestorInfo> ParseInvestorInfo(int sess)
        {
            // Only the last row is read.
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return new ResultInfo<InvestorInfo>(-1, "返回内容没有投资者信息数据", null);
            }

            var index = count - 1;

            InvestorInfo item = null;
            System.Text.StringBuilder buffer = new StringBuilder(512);

            FixDLLImport.Fix_GetItem(sess, 611, buffer, 512, index);
            var dateStr = buffer.ToString();

            FixDLLImport.Fix_GetItem(sess, 605, buffer, 512, index);
            var accountID = buffer.ToString();

            FixDLLImport.Fix_GetItem(sess, 613, buffer, 512, index);
            var name = buffer.ToString();

            item = new InvestorInfo
            {
                InvestorID = accountID,
                InvestorName = name,
            };

            DateTime openDate;
            // OpenDate is set only when field 611 parses as yyyyMMdd; otherwise it keeps its
            // default.
            if (DateTime.TryParseExact(dateStr,
                                       "yyyyMMdd",
                                       CultureInfo.CurrentCulture,
                                        DateTimeStyles.None,
                                        out openDate))
            {
                item.OpenDate = openDate;
            }

            return new ResultInfo<InvestorInfo>(0, "ok", item);
        }

        /// <summary>
        /// 结算单确认查询
        /// </summary>
        /// <returns></returns>
        public ResultInfo<int> GetSettlementInfoConfirm()
        {
            // Always reports success with value 0 and never calls the counter.
            return new ResultInfo<int>(0, "OK", 0);
        }

        /// <summary>
        /// 结算单确认
        /// 需特殊处理 fix服务没有结算单确认，暂时置为CheckStatus的默认返回值
        /// </summary>
        /// <returns></returns>
        public ResultInfo SettlementInfoConfirm()
        {
            // Always succeeds without sending a request.
            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// 业务状态查询
        /// </summary>
        /// <returns></returns>
        public ResultInfo GetStatus()
        {
            // Queries the current trading status list and raises Notify once per entry, wrapped
            // the same way as pushes. It returns a default ResultInfo whether or not entries were
            // found; a failed call is logged and its error returned.
            var args = new List<FixRequestField>();
            /*账户*/
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            /*外部标记*/
            args.Add(new FixRequestField { FunctionCode = 1021, Value = WBDM, FieldType = FixReqFieldType.String });

            var sess = 0;
            try
            {
                var call = serviceCall.CallService(16896, args, ref sess);
                if (call.IsError)
                {
                    LogHelper.Trade.LogError("FIX 初始信号查询失败:" + call.ErrorMsg);
                    return new ResultInfo(call.ErrorNo, call.ErrorMsg);
                }

                var tradeMsgList = this.ParseTradeMsgs(sess);
                if (tradeMsgList == null || tradeMsgList.Count == 0)
                {
                    return new ResultInfo();
                }

                foreach (var tradeMsg in tradeMsgList)
                {
                    var msg = new TradeMsg { MsgType = TradeMsgType.TradeStatus, Data = tradeMsg };
                    this.Notify?.Invoke(msg);
                }

                return new ResultInfo();
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }

        /// <summary>
        /// Handles status pushes with the same parse as GetStatus. It returns false when there are
        /// no entries or on an exception, which is logged and not thrown again.
        /// </summary>
        private bool ServiceCall_OnTradeMsgChanged(int conn, int sess, int nSubs, IntPtr data)
        {
            try
            {
                var tradeMsgList = this.ParseTradeMsgs(sess);
                if (tradeMsgList == null || tradeMsgList.Count == 0)
                {
                    return false;
                }

                foreach (var tradeMsg in tradeMsgList)
                {
                    var msg = new TradeMsg { MsgType = TradeMsgType.TradeStatus, Data = tradeMsg };
                    this.Notify?.Invoke(msg);
                }

                return true;
            }
            catch (Exception ex)
            {
                Privotec.Util.LogHelper.Trade.LogError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when there are no rows; both callers check for
        /// null and zero count. Each row gives the exchange from field 599, the code from field 642
        /// and the status from field 727 through GetTradeStatus.
        /// </summary>
        private List<ContractStatusClass> ParseTradeMsgs(int sess)
        {
            var count = FixDLLImport.Fix_GetCount(sess);
            if (count < 1)
            {
                return null;
            }

            List<ContractStatusClass> items = new List<ContractStatusClass>();
            for (int i = 0; i < count; i++)
            {
                ContractStatusClass statusClass = new ContractStatusClass();

                System.Text.StringBuilder buffer = new System.Text.StringBuilder(512);
                var tradeID = FixDLLImport.Fix_GetLong(sess, 1332, i);

                FixDLLImport.Fix_GetItem(sess, 599, buffer, 512, i);
                var exchangeStr = buffer.ToString();
                statusClass.Exchange = FixConvert.GetExchange(exchangeStr);

                FixDLLImport.Fix_GetItem(sess, 642, buffer, 512, i);
                statusClass.Code = buffer.ToString();

                var lastReadNo = FixDLLImport.Fix_GetLong(sess, 720, i);
                var bStatus = FixDLLImport.Fix_GetLong(sess, 727, i);

                statusClass.Status = FixConvert.GetTradeStatus(bStatus);

                items.Add(statusClass);
            }

            return items;
        }

        /// <summary>
        /// 查询优质客户端
        /// </summary>
        /// <returns></returns>
        public ResultInfo<BrokerTradingParams> QryBrokerTradingParams()
        {
            //顶点暂不支持优质客户端查询，用行业默认值处理
            return new ResultInfo<BrokerTradingParams>(0, "OK", new BrokerTradingParams()
            {
                ProfitAlgorithm = ProfitAlgorithm.AnyConditionByPosition
            });
        }

        /// <summary>
        /// 交易登录信息查询
        /// </summary>
        /// <returns></returns>
        public ResultInfo<TradeLoginInfo> GetTradeLoginInfo()
        {
            // Reads the trading day from field 651 of the last row, in yyyy.MM.dd form, into the
            // shared LoginInfo. If it does not parse, the previous TradingDay stays, and the same
            // LoginInfo instance is returned either way.
            var args = new List<FixRequestField>();
            /*账户*/
            args.Add(new FixRequestField { FunctionCode = 605, Value = leftFillZeroAccount, FieldType = FixReqFieldType.String });
            int sess = 0;
            try
            {
                var call = serviceCall.CallService(15051, args, ref sess);
                if (call.IsError)
                {
                    return new ResultInfo<TradeLoginInfo>(call.ErrorNo, call.ErrorMsg, null);
                }

                var count = FixDLLImport.Fix_GetCount(sess);
                if (count < 1)
                {
                    return new ResultInfo<TradeLoginInfo>(-1, "返回内容没有参数查询数据", null);
                }

                var index = count - 1;

                System.Text.StringBuilder buffer = new StringBuilder(512);

                //交易日
                FixDLLImport.Fix_GetItem(sess, 651, buffer, 512, index);
                DateTime tradingDay;
                if (DateTime.TryParseExact(buffer.ToString(),
                                         "yyyy.MM.dd",
                                          CultureInfo.CurrentCulture,
                                          DateTimeStyles.None,
                                          out tradingDay))
                {
                    this.LoginInfo.TradingDay = tradingDay;
                }

                return new ResultInfo<TradeLoginInfo>(0, "ok", this.LoginInfo);
            }
            finally
            {
                FixDLLImport.Fix_ReleaseSession(sess);
            }
        }


        private void LogOut()
        {
        }

        /// <summary>
        /// Runs only when Dispose was not called. It still disposes serviceCall but leaves
        /// ContractDict untouched.
        /// </summary>
        ~FIXTradeAdapter()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose the finalizer is suppressed, so teardown does not run a
            // second time from the collector.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets isDisposing before tearing down serviceCall, so connection events arriving during
        /// teardown are ignored. ContractDict is cleared only on explicit disposal.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            isDisposing = true;
            this.serviceCall.Dispose();
            if (disposing)
            {
                this.ContractDict.Clear();
            }
        }

        /// <summary>
        /// Stop performs no action; disposing is what tears down serviceCall.
        /// </summary>
        public void Stop()
        {
        }
    }
}
