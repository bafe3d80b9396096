/*
 * Logs a broker account in to its trading counter and then finishes setup once contracts are
 * loaded. BeginLogin checks the company and counter, then either reuses an existing TradeCaller
 * for the account or builds a new adapter config and calls Init. A static dictionary marks
 * accounts whose login is in progress. After Init succeeds, contract loading runs without being
 * awaited and ends in Adapter_HasInited, which confirms settlement, registers with the condition
 * server, hands the caller to a manager and raises LoginSucceed. _adapter, _company and _counter
 * are set by BeginLogin and read by that callback, so each instance serves one login at a time.
 */
using Flight.TradeCenter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Flight.Base;
using Flight.Product.Controls;
using Flight.Quote;
using System.Windows;
using Privotec.CompositeControl;
using Privotec.Util;
using Flight.BusinessModule;
using Flight.Sdk.Condition;
using Flight.Sdk;
using Flight.API;
using ConditionHelper = Flight.Sdk.Condition.ConditionHelper;
using CondiLoginReq = Flight.Sdk.Condition.CondiLoginReq;

namespace Flight.Product.TradeLogic
{
    public class LoginTrader
    {
        /// <summary>
        /// Raised by Adapter_HasInited with the contract-init result, after BeginLogin has already
        /// returned the Init result.
        /// </summary>
        public event Action<ResultInfo<TradeCaller>> Inited;
        /// <summary>
        /// Params<TradeCaller>:交易适配器
        /// </summary>
        public event Action<TradeCaller> LoginSucceed;

        /// <summary>
        /// Static, so it reports logins in progress from every LoginTrader instance.
        /// </summary>
        public static bool IsAccoutLogging(BrokerAccount account)
        {
            return _loggingBrokerAccounts.ContainsKey(account);
        }

        /// <summary>
        /// Called when a login fails and after contract init ends, which frees the account for
        /// another attempt.
        /// </summary>
        private void RemoveBrokerAccount(BrokerAccount account)
        {
            if (_loggingBrokerAccounts.ContainsKey(account))
            {
                string a;
                _loggingBrokerAccounts.TryRemove(account, out a);
            }
        }

        private void AddLoggingAccount(BrokerAccount account)
        {
            if (!_loggingBrokerAccounts.ContainsKey(account))
            {
                _loggingBrokerAccounts.TryAdd(account, "");
            }
        }

        /// <summary>
        /// The string value is always empty; only the presence of a key matters. A key exists from
        /// the TryAdd in BeginLogin until a failed ReqLogin or the end of Adapter_HasInited.
        /// </summary>
        private static ConcurrentDictionary<BrokerAccount, string> _loggingBrokerAccounts = new ConcurrentDictionary<BrokerAccount, string>();

        /// <summary>
        /// 将API没有帮忙处理
        /// </summary>
        public TradeCaller _adapter;

        /// <summary>
        /// Set in BeginLogin just before the config is built, and used later by the init callback
        /// for condition registration and telemetry.
        /// </summary>
        private ICompany _company;
        private Counter _counter;

        /// <summary>
        /// 带重试的登录操作
        /// </summary>
        /// <param name="account"></param>
        /// <param name="userMember"></param>
        /// <param name="checkAccess"></param>
        /// <param name="isReTry"></param>
        /// <returns></returns>
        public async Task<ResultInfo<TradeCaller>> BeginLoginWithRetry(BrokerAccount account, UseTraderMember userMember, bool checkAccess = true, bool isReTry = false)
        {
            // Retries only once, only when isReTry is set, and only for error number -100.
            // ApiTestSpeed picks an API entry, and writing its ApiID into the account makes the
            // second BeginLogin select that entry as lastConnectApiInfo.
            var res = await BeginLogin(account, userMember, checkAccess);
            //超时重试1次，使用其它柜台地址登录
            if (res.ErrorNo == -100 && isReTry)
            {
                LogHelper.Trade.LogError($"{account} trade login timeout and begin retry");
                var company = CompanyCollection.GetCompany(account);
                var counter = CompanyCollection.GetCounter(account);
                var apiTest = new ApiTestSpeed(counter);
                var bestApiInfo = await Task.Run(() => apiTest.StartAsync());
                LogHelper.Trade.LogError($"{account} retry api:{bestApiInfo.TradeIP} id:{bestApiInfo.ApiID}");
                // This changes the caller's account object, so the new ApiID stays on it after the
                // call.
                account.ApiID = bestApiInfo.ApiID;
                res = await BeginLogin(account, userMember, checkAccess);
                if (res.IsError)
                {
                    LogHelper.Trade.LogError($"{account} retry failed:{res.ErrorMsg}");
                }
                APMTradeLogin.TradeLoginRetry(NewProtocol.CurrentToken.Info.UserID, res.ErrorNo.ToString(), res.ErrorMsg, company, counter, bestApiInfo.TradeIP);
            }

            return res;
        }

        private async Task<ResultInfo<TradeCaller>> BeginLogin(BrokerAccount account, UseTraderMember userMember, bool checkAccess)
        {
            //登录中统一标记一次进行埋点
            APMTradeLogin.MarkLoginStep(TradeLoginStep.LoginApi);
            var company = CompanyCollection.Companies.Find(x => x.CompanyID == account.CompanyID);
            var counter = company == null ? null : company.CounterList.Find(x => x.CounterID == account.CounterID);
            if (company == null)
            {
                return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "获取期商信息失败");
            }
            if (counter == null)
            {
                return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "获取柜台信息失败");
            }
            if (counter.ApiInfos == null || counter.ApiInfos.Count == 0)
            {
                return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "获取柜台地址信息失败");
            }
            // For this company and counter the account ID is left-padded with zeros to 12
            // characters, so "12345" becomes "000000012345". It runs before the duplicate lookup,
            // so that lookup uses the padded ID.
            if (TradeHelper.IsXJYXone(company.CompanyID, counter.CounterID))
            {
                account.AccountID = account.AccountID.PadLeft(12, '0');
            }

            //判断有没重复登陆
            TradeCaller trader = TradeCallerHelper.GetTraderCallerByBrokerAccount(account);
            // An existing caller means the connection already exists. The same member logging in
            // again fails, except for stock accounts, which succeed. Stock option accounts are
            // still added to StockOptionTradeCallerManager but then get the "already logged in"
            // failure.
            if (trader != null)
            {
                if (trader.UseMembers.Contains(userMember))
                {
                    if (CompanyCollection.IsStockOptionOrStockAccount(account))
                    {
                        StockOptionTradeCallerManager.AddTradeCaller(trader);
                        if (CompanyCollection.IsStockAccount(account))
                        {
                            LoginSucceed?.Invoke(trader);
                            return new ResultInfo<TradeCaller>(ResultInfoCode.SUCCESS, "OK", trader);
                        }
                    }
                    return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "该账号已登录");
                }

                // A different member joins the existing connection; a ProUI member with
                // checkAccess must first pass the condition-order support check.
                if (checkAccess && userMember == UseTraderMember.ProUI)
                {
                    var result = await CheckSupportCondiOrder(account);
                    if (result.ErrorNo == ResultInfoCode.ERO_FAIL)
                    {
                        return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, result.ErrorMsg);
                    }
                }

                trader.UseMembers.Add(userMember);
                LoginSucceed?.Invoke(trader);

                return new ResultInfo<TradeCaller>(ResultInfoCode.SUCCESS, "OK", trader);
            }

            // Early exit for a login already in progress; the atomic TryAdd further down settles
            // races between calls that both get past this check.
            if (IsAccoutLogging(account))
            {
                return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "该账户正在登录,请勿重复登录");
            }

            // Same check as CheckSupportCondiOrder, done here with the company and counter already
            // found.
            if (checkAccess && userMember == UseTraderMember.ProUI)
            {
                if (!ConditionHelper.SupportCondiOrder(account))
                {
                    var supportRsp = await ConditionHelper.SupportCondition(company, counter, account).ConfigureAwait(false);
                    if (supportRsp.IsError)
                    {
                        return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "该账号期商暂不支持条件单，无法添加多账户");
                    }
                }
            }

            _company = company;
            _counter = counter;
            var lastConnectApiInfo = counter.ApiInfos.Find(x => x.ApiID == account.ApiID);
            // Falls back to the first API entry when the account's ApiID matches none; the check
            // above ensures the list is not empty.
            lastConnectApiInfo = lastConnectApiInfo == null ? counter.ApiInfos.FirstOrDefault() : lastConnectApiInfo;
            var adapterCfg = new TradeAdapterCfg
            {
                CompanyID = company.CompanyID,
                Address = lastConnectApiInfo.TradeIP,
                QryAddress = lastConnectApiInfo.QueryIp,
                BrokerAccount = account.AccountID?.Trim(),
                Password = account.Password?.Trim(),
                BrokerID = counter.BrokerID,
                BrokerName = counter.CounterName,
                IP = FlightHelpers.GetLocalIP(),
                Mac = HardWareHelper.GetOnlineMacAddress(),//特殊处理，帐号登录时顺便获取mac,以防到时，都是默认值000
                AppID = string.IsNullOrEmpty(company.AppID) ? "APP_ID_PLACEHOLDER" : company.AppID,
                AuthCode = counter.AuthCode,
                AuthFile = counter.AuthFile,
                EntrustWay = counter.EntrustWay,
                PIN = account.PIN?.Trim()
            };
            //先获取其他apiinfo的IP,然后优先使用backupServer地址登录
            var otherAPIInfos = counter.ApiInfos.FindAll(x => x.ApiID != lastConnectApiInfo.ApiID && x.IsFens == lastConnectApiInfo.IsFens);
            // Backups are the other API entries with the same IsFens flag as the chosen one,
            // capped at 50 addresses.
            if (otherAPIInfos != null && otherAPIInfos.Count > 0)
            {
                adapterCfg.BackupAddresses = otherAPIInfos.Select(x => x.TradeIP).Take(50).ToList();
            }

            //使用userMember创建TradeCaller对象
            _adapter = new TradeCaller(userMember);

            _adapter.Load(counter.CounterType, account);//先Load以获取到当前账户的交易柜台类型

            // Adapter_HasInited is also called directly from InitVarietyAndContract and from the
            // fault continuation in ReqLogin.
            _adapter.HasInited += Adapter_HasInited;

            _adapter.AdapterCfg = adapterCfg;
            _adapter.AdapterCfg.IsInnerUser = InnerUser.IsInner();
            _adapter.AdapterCfg.TradeAdapterCfgEx = new TradeAdapterCfgEx();
            if (counter.Extension != null)
            {
                _adapter.AdapterCfg.TradeAdapterCfgEx.SafeMode = counter.Extension.SafeMode;
                _adapter.AdapterCfg.TradeAdapterCfgEx.CommunicatePwd = counter.Extension.Password;
            }
            if (lastConnectApiInfo.IsFens)
            {
                _adapter.AdapterCfg.TradeAdapterCfgEx.IsFens = true;
            }

            //加载国密根证书
            if (!string.IsNullOrWhiteSpace(counter.CertFile))
            {
                // A failure here returns before the account is marked as logging, so nothing needs
                // removing.
                var result = await QuerySupport.LoadCertFile(counter.CertFile, company.CompanyID, lastConnectApiInfo.TradeIP);
                if (!result)
                {
                    return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "加载国密根证书失败");
                }
            }
            // TryAdd is atomic: of two calls racing past the check above, only one gets here with
            // true.
            if (!_loggingBrokerAccounts.TryAdd(account, ""))
            {
                return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "该账户正在登录,请勿重复登录");
            }

            var rsp = await ReqLogin(_adapter, adapterCfg).ConfigureAwait(false);
            if (rsp.ErrorNo == ResultInfoCode.SUCCESS)
            {
                // On success the account stays marked as logging until Adapter_HasInited removes
                // it.
                InitQuotor(_adapter, counter, lastConnectApiInfo);

                APMTradeLogin.TradeLoginSuccess(NewProtocol.CurrentToken.Info.UserID, company.CompanyName, counter);
                //上传活动进度
                ActivityManager.UploadActivitiesProgress(account, false);
            }
            else
            {
                RemoveBrokerAccount(account);
                APMTradeLogin.TradeLoginFailed(NewProtocol.CurrentToken.Info.UserID, "ReqLogin", rsp.ErrorNo.ToString(), rsp.ErrorMsg, company, counter, adapterCfg.Address);
            }
            // The adapter is returned even on failure, with the Init error number and message.
            return new ResultInfo<TradeCaller>(rsp.ErrorNo, rsp.ErrorMsg, _adapter);
        }

        /// <summary>
        /// A missing company leaves counter null, so the first branch covers both lookups; the
        /// result is typed ResultInfo&lt;TradeCaller&gt; but declared as ResultInfo.
        /// </summary>
        private async Task<ResultInfo> CheckSupportCondiOrder(BrokerAccount account)
        {
            var company = CompanyCollection.Companies.Find(x => x.CompanyID == account.CompanyID);
            var counter = company == null ? null : company.CounterList.Find(x => x.CounterID == account.CounterID);
            if (counter == null)
            {
                return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "获取柜台信息失败");
            }
            if (counter.ApiInfos == null || counter.ApiInfos.Count == 0)
            {
                return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "获取柜台地址信息失败");
            }

            if (!ConditionHelper.SupportCondiOrder(account))
            {
                var supportRsp = await ConditionHelper.SupportCondition(company, counter, account).ConfigureAwait(false);
                if (supportRsp.IsError)
                {
                    return new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "该账号期商暂不支持条件单，无法添加多账户");
                }
            }

            return new ResultInfo<TradeCaller>(ResultInfoCode.SUCCESS, "OK");
        }

        /// <summary>
        /// Returns only the Init result. Contract loading is started without being awaited, and
        /// only a fault in it is reported, by calling Adapter_HasInited with false.
        /// </summary>
        private async Task<ResultInfo> ReqLogin(TradeCaller trade, TradeAdapterCfg cfg)
        {
            //加载认证文件
            var result = await QuerySupport.LoadAuthFile(cfg.AuthFile);
            if (!result)
            {
                return new ResultInfo(ResultInfoCode.ERO_FAIL, "认证文件加载失败！");
            }

            var loginRsp = await trade.Init().ConfigureAwait(false);
            if (loginRsp.ErrorNo == ResultInfoCode.SUCCESS)
            {
                APMTradeLogin.MarkLoginStep(TradeLoginStep.ContractInfo);
                InitVarietyAndContract(trade).ContinueWith(t =>
                {
                    LogHelper.Trade.LogError($"{trade.BrokerAccount} init contract error:{t.Exception}");
                    Adapter_HasInited(trade.BrokerAccount, false);
                }, TaskContinuationOptions.OnlyOnFaulted);
                ActivityManager.GetSmartTradeActivityBenefits();
            }

            return loginRsp;
        }

        /// <summary>
        /// 合约信息处理流程:登录成功,重置，交易单元初始化合约上下文
        /// 本地初始化品种静态表
        /// 本次账户交易合约静态表初始化完成后，继续后续操作
        /// </summary>
        public async Task InitVarietyAndContract(TradeCaller trade, List<CounterType> counterTypes = null)
        {
            // supportOption is never changed in this method, so it is always true.
            bool supportOption = true;
            bool supportArbitrage = true;
            bool supportStockOption = true;
            //双创套利不支持期权
            if (trade == null)
            {
                supportArbitrage = TradeHelper.SupportArbitrage(counterTypes);
            }
            else
            if (_counter != null)
            {
                var counterTypeList = new List<CounterType>() { _counter.CounterType };
                supportArbitrage = TradeHelper.SupportArbitrage(counterTypeList);
                //不支持个股期权的柜台
                supportStockOption = TradeHelper.SupportStockOption(counterTypeList);
            }

            // Variety init starts here but is awaited only inside the branch below; otherwise it
            // runs on unobserved.
            var tRet = VarietyManager.InitVariety();
            // When the trade does not take contracts from this source, this method does not call
            // Adapter_HasInited. The other shown path to it is the adapter's HasInited event
            // subscribed in BeginLogin.
            if (trade == null || trade.IsGetContractInfosFromPrivotec())
            {
                await tRet;
                var initSucced = await QuerySupport.InitTradeContractInfos(supportOption, supportArbitrage, supportStockOption).ConfigureAwait(false);
                if (trade != null)
                {
                    APMTradeLogin.MarkLoginStep(TradeLoginStep.InitAPI);
                    Adapter_HasInited(trade.BrokerAccount, initSucced);
                }
            }
        }

        private void InitQuotor(TradeCaller tradeCaller, Counter counter, ApiInfo apiInfo)
        {
            // A quote connection is loaded only for the FuturesPro product type.
            if (ApiController.Instance.ProductType != ProductType.FuturesPro)
            {
                return;
            }

            var cfg = tradeCaller.AdapterCfg;
            // the counter's own quote front, loaded beside the trade connection
            var quotorCfg = new QuoteAdapterCfg()
            {
                Address = apiInfo.QuoteIP,
                BrokerAccount = cfg.BrokerAccount,
                Auth = cfg.AuthFile,
                Password = cfg.Password,
                IsFens = apiInfo.IsFens
            };
            // Safe-mode settings go to the quote config only when the counter extension asks for
            // them.
            if (counter.Extension != null && counter.Extension.IsQuoteNeedSafeMode)
            {
                quotorCfg.SafeMode = counter.Extension.SafeMode;
                quotorCfg.CommuPassword = counter.Extension.Password;
            }
            QuoteManager.Instance.Load(counter.CounterType, quotorCfg);
        }

        /// <summary>
        /// async void, so exceptions here are not returned to any caller. On failure the adapter is
        /// disposed, Inited reports the error, and the account is unmarked. On success the steps
        /// run in order: contracts, commissions, Inited, unmark, settlement, condition server,
        /// manager, LoginSucceed.
        /// </summary>
        private async void Adapter_HasInited(BrokerAccount account, bool initSuccess)
        {
            if (!initSuccess)
            {
                _adapter?.Dispose();
                Inited?.Invoke(new ResultInfo<TradeCaller>(ResultInfoCode.ERO_FAIL, "初始化合约失败!请检查网络后重试", _adapter));

                this.RemoveBrokerAccount(account);
                return;
            }
            if (_adapter.IsGetContractInfosFromPrivotec())
            {
                // Holds the QuerySupport.LockObjDic lock while the shared quote contract
                // collection is copied into the adapter.
                lock (QuerySupport.LockObjDic)
                {
                    _adapter.InitAdapterContractInfos(QuerySupport.ContractInfosFromQuotes);
                }
            }

            _adapter.InitAdapterCommisionDict();

            //抛出合约初始化完成事件
            Inited?.Invoke(new ResultInfo<TradeCaller>(ResultInfoCode.SUCCESS, "合约初始化完成", _adapter));
            // IsAccoutLogging turns false here, before the caller is added to a manager further
            // down.
            this.RemoveBrokerAccount(account);

            //专业版和期权账户自动确认：期权账号配置文件里处理了自动确认结算单
            if (_adapter.UseMembers.First() == UseTraderMember.ProUI || CompanyCollection.IsStockAccount(account))
            {
                _adapter.SettlementInfoConfirm();
            }
            else
            {
                Boolean autoConfirm;
                if (CompanyCollection.IsStockOptionAccount(account))
                    autoConfirm = StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.AutoComfirmSettlement == "true";
                else
                    autoConfirm = SettingManager.Instance.GetValue("Security-AutoComfirmSettlement", "true", true) == "true";
                if (autoConfirm)
                {
                    _adapter.SettlementInfoConfirm();
                }
                else
                {
                    _adapter.GetSettlementInfoConfirm();
                }
            }
            //交易成功后请求获取条件单地址
            await InitCondition(_company, _counter, account);

            //将trader加到traders集合中
            //trader放到traderCallerManager类中管理
            if (CompanyCollection.IsStockOptionOrStockAccount(account))
            {
                StockOptionTradeCallerManager.AddTradeCaller(_adapter);
            }
            else
            {
                TradeCallerManager.AddTradeCaller(_adapter);
            }
            LoginSucceed?.Invoke(_adapter);

            MessageTip.SetSuccess("登录成功", TradeAccountManager.GetBrokerAccountName(account));

            // Sets the trade type before the telemetry below is sent.
            SetCbas(_company, _counter);
            CbasCenter.SendCbas(0, FKeyInput.F3, FMouseInput.默认, new string[] { "登录成功", _counter?.CounterName });

            CbasCenter.SendCbas(0, FKeyInput.F3, FMouseInput.默认, new string[] { "登录成功" });
            //登录成功后，按是否有交易组分别埋点
            var accounts = TradeAccountManager.GetAccounts();
            // Group telemetry is sent only when at least one trade account exists, with a
            // different event for users who have trade groups.
            if (accounts.Count > 0)
            {
                if (AppService.GetService<Privotec.Interface.ITradeGroupService>().GetGroups().Count > 0)
                {
                    CbasCenter.SendCbas(4374, FKeyInput.F3, FMouseInput.默认, new string[] { "期货交易", "多账户交易", "交易组" });
                }
                else
                {
                    CbasCenter.SendCbas(4373, FKeyInput.F3, FMouseInput.默认, new string[] { "期货交易", "多账户交易" });
                }
            }
        }

        /// <summary>
        /// 更多账户需求：条件单地址
        /// </summary>
        /// <param name="company"></param>
        /// <param name="counter"></param>
        /// <param name="account"></param>
        private async Task InitCondition(ICompany company, Counter counter, BrokerAccount account)
        {
            // Asks the condition service for server addresses. A reply that is null or an error
            // ends here without registering.
            LogHelper.Trade.LogInfo($"Begin Get SupportCondiOrder,companyId:{company?.CompanyID},counterId:{counter?.CounterID}");
            var rsp = await ConditionHelper.SupportCondition(company, counter, account).ConfigureAwait(false);
            if (rsp == null || rsp.IsError)
            {
                return;
            }

            List<string> list = rsp.Data.AddressList;
            // The address chosen in CondiAdressSelectWindow replaces the server list only when it
            // is non-empty and was applied to this same company and counter.
            if (!string.IsNullOrEmpty(CondiAdressSelectWindow.CondiAddress) && company == CondiAdressSelectWindow.Company
                && counter == CondiAdressSelectWindow.Counter)
            {
                LogHelper.Trade.LogInfo("Use set address: " + counter.CounterName + "  " + CondiAdressSelectWindow.CondiAddress);
                list = new List<string>() { CondiAdressSelectWindow.CondiAddress };
            }

            this.RegisterConditionServer(list, counter, account);
        }

        /// <summary>
        /// 向条件单服务注册(登录)
        /// </summary>
        /// <param name="addressList"></param>
        /// <param name="counter"></param>
        /// <param name="account"></param>
        private async Task RegisterConditionServer(List<string> addressList, Counter counter, BrokerAccount account)
        {
            // Needs a valid adapter and its extended config, because the hardware info and MAC
            // come from that config.
            if (!_adapter.IsValid)
            {
                return;
            }

            TradeAdapterCfg cfg = _adapter.AdapterCfg;
            if (cfg.TradeAdapterCfgEx == null)
            {
                NotifyCommands.Instance.InvokePrintLogMessage("采集监管信息失败，无法使用损盈单！", account);
                return;
            }
            var exCfg = cfg.TradeAdapterCfgEx;

            var loginInfo = new CondiLoginReq()
            {
                client_id = cfg.BrokerAccount,
                trade_password = cfg.Password,
                qsid = counter.OutCompanyID,
                wtid = counter.OutCounterID,
                hardware_info = exCfg.SystemInfo,//特殊处理，帐号登录时顺便获取硬件信息,以防到时，都是默认值,一定要从交易任务中取值
                client_public_ip = _adapter.AdapterCfg.IP,
                client_info = "mac=" + _adapter.AdapterCfg.Mac,//特殊处理，帐号登录时顺便获取mac,以防到时，都是默认值000，一定要从交易任务中取值
                counter_type = counter.CounterType,
                Account = account
            };
            if (_adapter.CounterType == CounterType.ZhongTai)
            {
                // For ZhongTai counters three fields are joined with '^', so "A", "B" and "C" give
                // "A^B^C".
                loginInfo.hardware_info = string.Format("{0}^{1}^{2}", exCfg.SystemInfo, exCfg.SysInfoIntegrity, exCfg.SysInfoResult);
            }
            // BaiWanQuant counters register without init and may have no addresses; every other
            // type stops when the address list is null or empty.
            if (counter.CounterType == CounterType.BaiWanQuant)
            {
                loginInfo.is_need_init = false;
            }
            else
            {
                if (addressList == null || addressList.Count == 0)
                {
                    LogHelper.Trade.LogError("Condition address is Null");
                    return;
                }
            }

            LogHelper.Trade.LogInfo("Begin CondiRequest.Init");
            var ret = await CondiRequest.Init(loginInfo, addressList, account).ConfigureAwait(false);
            LogHelper.Trade.LogInfo("End CondiRequest.Init " + ret);

            // After registering, the running condition orders and stop orders are fetched for
            // futures and stock options, each call awaited in turn.
            await CondiOrderOp.Get(account, ConditionStatus.Running, 30, "", ProductClass.Futures);
            await CondiOrderOp.Get(account, ConditionStatus.Running, 30, "", ProductClass.StockOption);
            await StopOrderOp.Get(account, ConditionStatus.Running, 30, "", ProductClass.Futures);
            await StopOrderOp.Get(account, ConditionStatus.Running, 30, "", ProductClass.StockOption);
        }
        /// <summary>
        /// Counts only callers in TradeCallerManager. With more than one, for example on a second
        /// futures login, the type is cleared; otherwise it is set from the company or counter
        /// name, and cleared when neither matches.
        /// </summary>
        private void SetCbas(ICompany company, Counter counter)
        {
            if (TradeCallerManager.GetTradeCallersCount() > 1)
            {
                CbasCenter.CbasTradeType = string.Empty;
                return;
            }
            if (CompanyCollection.IsMoNi(company.CompanyID))
            {
                CbasCenter.CbasTradeType = "MoNiSDK";
                if (company.CompanyID == "MoNiContest")
                {
                    CbasCenter.CbasTradeType = "MoNiContest";
                }
                return;
            }
            if (counter.CounterName == "SNqh")
            {
                CbasCenter.CbasTradeType = "SNqh";
                return;
            }

            CbasCenter.CbasTradeType = string.Empty;
        }
    }
}
