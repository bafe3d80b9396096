/*
 * Logs a broker account into its trading counter and finishes the setup that follows.
 * BeginLoginWithRetry calls BeginLogin and, on a -100 error with retry requested, speed-tests the
 * counter's fronts and tries once more. BeginLogin either reuses a trade caller already registered
 * for the account, or builds a TradeAdapterCfg from the company, counter and auth settings, marks
 * the account in a static in-progress dictionary and runs ReqLogin. ReqLogin initialises the
 * caller and loads contracts in the background. Adapter_HasInited then confirms settlement, sets
 * up condition orders, registers the caller and raises LoginSucceed. The fields _tradeCaller,
 * _company and _counter carry state into these later steps, so a second fresh login on the same
 * instance replaces them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Flight.TradeCenter;
using ITradeCaller = Privotec.Interface.ITradeCaller;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Util;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.NewProtocol;


namespace Product.Data
{
    public class LoginTrader
    {
        /// <summary>
        /// Caller created by the latest fresh login; Adapter_HasInited and RegisterConditionServer
        /// act on it.
        /// </summary>
        private TradeCaller _tradeCaller;

        /// <summary>
        /// 已登录期商账号，防止重复登录
        /// </summary>
        private readonly static ConcurrentDictionary<BrokerAccount, string> _loggingBrokerAccounts = new ConcurrentDictionary<BrokerAccount, string>();

        /// <summary>
        /// Set only after BeginLogin has passed every validation; it is read later for capability
        /// checks, condition setup and SetCbas.
        /// </summary>
        private ICompany _company;

        private Counter _counter;

        /// <summary>
        /// Raised by Adapter_HasInited with ErrorNo 0 when contract initialisation succeeds and -1
        /// when it fails.
        /// </summary>
        Action<ResultInfo<BrokerAccount>> inited;
        public event Action<ResultInfo<BrokerAccount>> Inited
        {
            add { inited += value; }
            remove { inited -= value; }
        }

        /// <summary>
        /// Raised either when an existing caller is reused or at the end of a full initialisation.
        /// </summary>
        Action<BrokerAccount> loginSucceed;
        public event Action<BrokerAccount> LoginSucceed
        {
            add { loginSucceed += value; }
            remove { loginSucceed -= value; }
        }


        /// <summary>
        /// Clears the in-progress mark so the account can log in again; used after a failed login
        /// request and after contract initialisation, whether it succeeded or not.
        /// </summary>
        private void RemoveBrokerAccount(BrokerAccount account)
        {
            if (_loggingBrokerAccounts.ContainsKey(account))
            {
                string temp;
                _loggingBrokerAccounts.TryRemove(account, out temp);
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
        /// 增加重试机制
        /// </summary>
        public async Task<ResultInfo<ITradeCaller>> BeginLoginWithRetry(BrokerAccount account, UseTraderMember userMember, bool checkAccess = true, bool isReTry = false)
        {
            var result = await BeginLogin(account, userMember, checkAccess);
            // Only ErrorNo -100, which the log records as a timeout, triggers a retry, and only
            // when isReTry is true; the retry happens once and any other result is returned
            // unchanged.
            if (result.ErrorNo == -100 && isReTry)
            {
                LogHelper.Trade.LogError($"{account} trade login timeout and begin retry");
                var company = CompanyCollection.GetCompany(account);
                var counter = CompanyCollection.GetCounter(account);
                // The speed test's chosen ApiID is written into the account, so the second
                // BeginLogin selects that front in its ApiInfos lookup.
                var apiTest = new ApiTestSpeed(counter);
                // Task.Run unwraps the returned task, so bestApiInfo is the speed test's result
                // rather than a task.
                var bestApiInfo = await Task.Run(() =>
                {
                    return apiTest.StartAsync();
                });
                LogHelper.Trade.LogError($"{account} retry api:{bestApiInfo.TradeIP} id:{bestApiInfo.ApiID}");
                account.ApiID = bestApiInfo.ApiID;
                result = await BeginLogin(account, userMember, checkAccess);
                if (result.IsError)
                {
                    LogHelper.Trade.LogError($"{account} retry failed:{result.ErrorMsg}");
                }
                // The retry is reported with its error number whether it succeeded or failed.
                APMTradeLogin.TradeLoginRetry(CurrentToken.Info.UserID, result.ErrorNo.ToString(), result.ErrorMsg, company, counter, bestApiInfo.TradeIP);
            }

            return result;
        }
        /// <summary>
        /// 期货账户交易员登录
        /// </summary>
        /// <param name="userMember">该交易员是否加入历史信息查询、条件单查询</param>
        private async Task<ResultInfo<ITradeCaller>> BeginLogin(BrokerAccount account, UseTraderMember userMember, bool checkAccess)
        {
            APMTradeLogin.MarkLoginStep(TradeLoginStep.Start);
            // Company and counter are matched by ID; a missing company, counter or empty front
            // list ends the login with -1 before anything is changed.
            var company = CompanyCollection.Companies.Find(x => x.CompanyID == account.CompanyID);
            var counter = (company == null) ? null : company.CounterList.Find(x => x.CounterID == account.CounterID);
            if (company == null)
            {
                return new ResultInfo<ITradeCaller>(-1, "获取期商信息失败");
            }
            if (counter == null)
            {
                return new ResultInfo<ITradeCaller>(-1, "获取柜台信息失败");
            }
            if (counter.ApiInfos == null || counter.ApiInfos.Count == 0)
            {
                return new ResultInfo<ITradeCaller>(-1, "获取柜台地址信息失败");
            }

            if (TradeHelper.IsXJYXone(company.CompanyID, counter.CounterID))
            {
                // For counters selected by TradeHelper.IsXJYXone, the account ID is left-padded
                // with zeros to 12 characters, for example "12345" becomes "000000012345". The
                // account object itself is changed, and this happens before the caller-manager
                // lookup.
                account.AccountID = account.AccountID.PadLeft(12, '0');
            }
            // A caller already registered for the account is reused instead of opening a new
            // connection.
            var trader = Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().Get(account);
            if (trader != null)
            {
                // If this member already uses the caller, stock-option and stock accounts are
                // first added to the stock-option manager. Only stock accounts then succeed, and
                // every other case returns the already-logged-in error.
                if (trader.UseMembers.Contains(userMember))
                {
                    if (CompanyCollection.IsStockOptionOrStockAccount(account))
                    {
                        Jalsavan.Sdk.AppService.GetService<IStockOptionTradeCallerManagerService>().AddTradeCaller(trader);
                        if (CompanyCollection.IsStockAccount(account))
                        {
                            loginSucceed?.Invoke(account);
                            return new ResultInfo<ITradeCaller>(0, "OK", trader);
                        }

                    }
                    return new ResultInfo<ITradeCaller>(-1, "该账号已登录");
                }
                // A different member joins the existing caller, after a condition-order support
                // check when it is Condi and checkAccess is set.
                if (checkAccess && userMember == UseTraderMember.Condi)
                {
                    var result1 = await CheckSupportCondiOrder(account);
                    if (result1.ErrorNo == -1)
                    {
                        return new ResultInfo<ITradeCaller>(-1, result1.ErrorMsg);
                    }
                }
                trader.UseMembers.Add(userMember);
                loginSucceed?.Invoke(account);
                return new ResultInfo<ITradeCaller>(0, "OK", trader);
            }

            // Fast rejection while another login for the same account is in progress; the atomic
            // TryAdd below repeats the test because the awaits in between allow another login to
            // start.
            if (_loggingBrokerAccounts.ContainsKey(account))
                return new ResultInfo<ITradeCaller>(-1, "该账户正在登录,请勿重复登录");
            // The synchronous SupportCondiOrder check runs first, and only when it is false does
            // the asynchronous SupportCondition query decide.
            if (checkAccess && userMember == UseTraderMember.Condi && !Jalsavan.Sdk.AppService.GetService<IConditionSwitchService>().SupportCondiOrder(account))
            {
                if ((await Jalsavan.Sdk.AppService.GetService<IConditionSwitchService>().SupportCondition(company, counter, account).ConfigureAwait(false)).IsError)
                {
                    return new ResultInfo<ITradeCaller>(-1, "该账号期商暂不支持条件单，无法添加多账户");
                }
            }

            CounterAuthSecret counterAuth = AuthSecretStore.Get(company.CompanyID, counter.CounterID);
            if (counterAuth == null)
            {
                return new ResultInfo<ITradeCaller>(-1, "获取柜台认证配置失败");
            }

            _company = company;
            _counter = counter;

            // Uses the front whose ApiID matches the account, or the first front if none does;
            // ApiInfos was checked to be non-empty, so addressItem is set.
            var addressItem = counter.ApiInfos.Find(x => x.ApiID == account.ApiID);
            addressItem = addressItem ?? counter.ApiInfos.FirstOrDefault();
            // Account ID, password and PIN are trimmed; AppID falls back to a fixed value when the
            // stored one is null or empty.
            var adapterCfg = new TradeAdapterCfg
            {
                CompanyID = company.CompanyID,
                Address = addressItem.TradeIP,
                QryAddress = addressItem.QueryIp,
                BrokerAccount = account.AccountID?.Trim(),
                Password = account.Password?.Trim(),
                BrokerID = counter.BrokerID,
                BrokerName = counter.CounterName,
                Mac = HardWareHelper.GetOnlineMacAddress(),
                AppID = string.IsNullOrEmpty(counterAuth.AppID) ? "YOUR_APP_ID" : counterAuth.AppID,
                AuthCode = counterAuth.AuthCode,
                AuthFile = counter.AuthFile,
                EntrustWay = counter.EntrustWay,
                PIN = account.PIN?.Trim(),
            };

            // Backups are the other fronts of the same IsFens kind, limited to 50 trade addresses.
            // For example, with fens fronts A and B and a non-fens front C, choosing A leaves B as
            // the only backup.
            var addresses = counter.ApiInfos.FindAll(x => x.ApiID != addressItem.ApiID && x.IsFens == addressItem.IsFens);
            if (addresses != null && addresses.Count > 0)
            {
                adapterCfg.BackupAddresses = addresses.Select(x => x.TradeIP).Take(50).ToList();
            }

            // The caller starts with the requesting member as its first user, which
            // Adapter_HasInited reads through UseMembers.First().
            _tradeCaller = new TradeCaller(userMember);
            _tradeCaller.Load(counter.CounterType, account);
            _tradeCaller.AdapterCfg = adapterCfg;

            _tradeCaller.AdapterCfg.IsInnerUser = InnerUser.IsInner();
            // A new extension config is always attached; RegisterConditionServer later reads its
            // system-info fields and stops if it is missing.
            _tradeCaller.AdapterCfg.TradeAdapterCfgEx = new TradeAdapterCfgEx();
            if (counter.Extension != null)
            {
                _tradeCaller.AdapterCfg.TradeAdapterCfgEx.SafeMode = counter.Extension.SafeMode;
                _tradeCaller.AdapterCfg.TradeAdapterCfgEx.CommunicatePwd = counter.Extension.Password;
            }
            if (addressItem.IsFens)
            {
                _tradeCaller.AdapterCfg.TradeAdapterCfgEx.IsFens = true;
            }
            // The certificate is loaded before the in-progress mark is added, so a failure here
            // leaves no mark behind.
            if (!string.IsNullOrWhiteSpace(counter.CertFile))
            {
                if (!await QuerySupport.LoadCertFile(counter.CertFile, company.CompanyID, addressItem.TradeIP))
                {
                    return new ResultInfo<ITradeCaller>(-1, "加载国密根证书失败");
                }
            }
            // TryAdd is atomic and returns false if another login for this account was marked
            // after the earlier check.
            if (!_loggingBrokerAccounts.TryAdd(account, ""))
            {
                return new ResultInfo<ITradeCaller>(-1, "该账户正在登录,请勿重复登录");
            }
            ResultInfo result = await ReqLogin(_tradeCaller, adapterCfg).ConfigureAwait(false);
            // On success the in-progress mark stays until Adapter_HasInited finishes contract
            // setup; on failure it is cleared right away.
            if (result.ErrorNo == 0)
            {
                InitQuotor(counter, addressItem, adapterCfg);
                APMTradeLogin.TradeLoginSuccess(CurrentToken.Info.UserID, company.CompanyName, counter);
                ActivityManager.UploadActivitiesProgress(account, false);
            }
            else
            {
                RemoveBrokerAccount(account);
                APMTradeLogin.TradeLoginFailed(CurrentToken.Info.UserID, "ReqLogin", result.ErrorNo.ToString(), result.ErrorMsg, company, counter, adapterCfg.Address);
            }
            // The caller is returned together with the error code even when the request failed.
            return new ResultInfo<ITradeCaller>(result.ErrorNo, result.ErrorMsg, _tradeCaller);
        }

        /// <summary>
        /// The platform product also takes its quotes from the counter's own quote front: it is
        /// loaded beside the trade connection, with the configuration the trade window's
        /// LoginTrader.InitQuotor builds.
        /// </summary>
        private static void InitQuotor(Counter counter, ApiInfo apiInfo, TradeAdapterCfg cfg)
        {
            if (Flight.API.ApiController.Instance.ProductType != Flight.API.ProductType.期权)
            {
                return;
            }
            var quotorCfg = new Flight.Quote.QuoteAdapterCfg
            {
                Address = apiInfo.QuoteIP,
                BrokerAccount = cfg.BrokerAccount,
                Auth = cfg.AuthFile,
                Password = cfg.Password,
                IsFens = apiInfo.IsFens
            };
            // Safe-mode settings are copied to the quote connection only when the counter
            // extension requests it.
            if (counter.Extension != null && counter.Extension.IsQuoteNeedSafeMode)
            {
                quotorCfg.SafeMode = counter.Extension.SafeMode;
                quotorCfg.CommuPassword = counter.Extension.Password;
            }
            Flight.Quote.QuoteManager.Instance.Load(counter.CounterType, quotorCfg);
        }

        /// <summary>
        /// Repeats BeginLogin's counter checks and condition-order support test for an account that
        /// already has a caller; the caller only acts on ErrorNo -1.
        /// </summary>
        private async Task<ResultInfo> CheckSupportCondiOrder(BrokerAccount account)
        {
            var company = CompanyCollection.Companies.Find(x => x.CompanyID == account.CompanyID);
            var counter = (company == null) ? null : company.CounterList.Find(x => x.CounterID == account.CounterID);
            if (counter == null)
            {
                return new ResultInfo<TradeCaller>(-1, "获取柜台信息失败");
            }
            if (counter.ApiInfos == null || counter.ApiInfos.Count == 0)
            {
                return new ResultInfo<TradeCaller>(-1, "获取柜台地址信息失败");
            }
            if (!Jalsavan.Sdk.AppService.GetService<IConditionSwitchService>().SupportCondiOrder(account))
            {
                if ((await Jalsavan.Sdk.AppService.GetService<IConditionSwitchService>().SupportCondition(company, counter, account).ConfigureAwait(false)).IsError)
                {
                    return new ResultInfo<TradeCaller>(-1, "该账号期商暂不支持条件单，无法添加多账户");
                }
            }
            return new ResultInfo<TradeCaller>(0, "OK");
        }

        /// <summary>
        /// The auth file must load before Init. After a successful Init, contract loading runs
        /// without being awaited, so this returns before contracts are ready.
        /// </summary>
        private async Task<ResultInfo> ReqLogin(TradeCaller trade, TradeAdapterCfg cfg)
        {
            if (!await QuerySupport.LoadAuthFile(cfg.AuthFile))
            {
                return new ResultInfo(-1, "认证文件加载失败！");
            }
            var result = await trade.Init().ConfigureAwait(false);
            if (result.ErrorNo == 0)
            {
                APMTradeLogin.MarkLoginStep(TradeLoginStep.Relogin);
                // The continuation runs only on a fault and reports it as a failed initialisation;
                // on normal completion InitVarietyAndContract calls Adapter_HasInited itself.
                InitVarietyAndContract(trade).ContinueWith(t =>
                {
                    LogHelper.Trade.LogError($"{trade.BrokerAccount} init contract error:{t.Exception}");
                    Adapter_HasInited(trade.BrokerAccount, false);
                }, TaskContinuationOptions.OnlyOnFaulted);
                ActivityManager.GetSmartTradeActivityBenefits();
            }
            return result;
        }

        private async Task InitVarietyAndContract(TradeCaller trade)
        {
            // supportOption stays true, and the other two flags stay true when _counter is null;
            // otherwise both come from the counter's type.
            bool supportOption = true;
            bool supportArbitrage = true;
            bool supportStockOption = true;
            bool result;
            if (_counter != null)
            {
                List<CounterType> counterTypeList = new List<CounterType> { _counter.CounterType };
                supportArbitrage = TradeHelper.SupportArbitrage(counterTypeList);
                supportStockOption = TradeHelper.SupportStockOption(counterTypeList);
            }
            // Varieties are loaded before trade contracts, and the contract result decides
            // success.
            await VarietyManager.InitVariety();
            result = await QuerySupport.InitTradeContractInfos(supportOption, supportArbitrage, supportStockOption).ConfigureAwait(false);
            if (trade != null)
            {
                APMTradeLogin.MarkLoginStep(TradeLoginStep.Ready);
                Adapter_HasInited(trade.BrokerAccount, result);
            }
        }

        /// <summary>
        /// Failure path: disposes the caller, raises inited with -1 and clears the in-progress
        /// mark. Success path: copies contract data into the adapter and finishes login.
        /// </summary>
        private async void Adapter_HasInited(BrokerAccount account, bool initSuccess)
        {
            if (!initSuccess)
            {
                _tradeCaller?.Dispose();
                inited?.Invoke(new ResultInfo<BrokerAccount>(-1, "初始化合约失败!请检查网络后重试", account));
                RemoveBrokerAccount(account);
                return;
            }
            // QuerySupport.LockObjDic guards the shared quote contract collection while it is
            // copied.
            lock (QuerySupport.LockObjDic)
            {
                _tradeCaller.InitAdapterContractInfos(QuerySupport.ContractInfosFromQuotes);
            }
            _tradeCaller.InitAdapterCommisionDict();
            inited?.Invoke(new ResultInfo<BrokerAccount>(0, "合约初始化完成", account));

            // The mark is cleared after inited fires but before settlement, condition setup and
            // registration.
            RemoveBrokerAccount(account);
            // Settlement is always confirmed when the first member is Condi or for stock accounts.
            // Otherwise, stock-option accounts use the stock-option config string "true" and all
            // others use the trade setting; when that setting is off, only the confirmation state
            // is queried.
            if (_tradeCaller.UseMembers.First() == UseTraderMember.Condi || CompanyCollection.IsStockAccount(account))
            {
                _tradeCaller.SettlementInfoConfirm();
            }
            else
            {
                if (CompanyCollection.IsStockOptionAccount(account) ?
                  StockOptionSettingManager.StockOptionConfig.TradeSecuritySetting.AutoComfirmSettlement == "true" :
                  AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.SecurityAutoComfirmSettlement))
                {
                    _tradeCaller.SettlementInfoConfirm();
                }
                else
                {
                    _tradeCaller.GetSettlementInfoConfirm();
                }
            }
            // Condition setup is awaited before the caller is registered with its manager.
            await InitCondition(_company, _counter, account);
            if (CompanyCollection.IsStockOptionOrStockAccount(account))
            {
                Jalsavan.Sdk.AppService.GetService<IStockOptionTradeCallerManagerService>().AddTradeCaller(_tradeCaller);
            }
            else
            {
                Jalsavan.Sdk.AppService.GetService<ITradeCallerManagerService>().AddTradeCaller(_tradeCaller);
            }
            loginSucceed?.Invoke(account);
            MessageTip.SetSuccess("登录成功", CompanyCollection.GetBrokerAccountName(account));
            // Runs after registration, so the caller count inside SetCbas includes this login.
            SetCbas(_company, _counter);
            CbasCenter.SendCbas(0, FKeyInput.Enter, FMouseInput.None, new string[] { "登录成功", _counter?.CounterName });
            CbasCenter.SendCbas(0, FKeyInput.Enter, FMouseInput.None, new string[] { "登录成功" });
            // An extra event is sent only when trade accounts exist, with 4374 if any trade group
            // exists and 4373 otherwise.
            if (AppService.GetService<ITradeAccountService>().GetAccounts().Count > 0)
            {
                if (AppService.GetService<ITradeGroupService>().GetGroups()?.Count > 0)
                {
                    CbasCenter.SendCbas(4374, FKeyInput.Enter, FMouseInput.None, new string[] { "期货交易", "多账户交易", "交易组" });
                }
                else
                {
                    CbasCenter.SendCbas(4373, FKeyInput.Enter, FMouseInput.None, new string[] { "期货交易", "多账户交易" });
                }
            }
        }

        /// <summary>
        /// Returns quietly when the support query fails. An address chosen in
        /// CondiAdressSelectWindow replaces the service's list only when it is non-empty and its
        /// company and counter compare equal with == to these.
        /// </summary>
        private async Task InitCondition(ICompany company, Counter counter, BrokerAccount account)
        {
            LogHelper.Trade.LogInfo($"Begin Get SupportCondiOrder,companyId:{company?.CompanyID},counterId:{counter?.CounterID}");
            var resultInfo = await AppService.GetService<IConditionSwitchService>().SupportCondition(company, counter, account).ConfigureAwait(false);
            if (resultInfo == null || resultInfo.IsError)
            {
                return;
            }
            var address = resultInfo.Data;
            if (!string.IsNullOrEmpty(CondiAdressSelectWindow.CondiAddress) &&
                company == CondiAdressSelectWindow.Company &&
                counter == CondiAdressSelectWindow.Counter)
            {
                LogHelper.Trade.LogInfo("Use set address: " + counter.CounterName + "  " + CondiAdressSelectWindow.CondiAddress);
                address = new List<string>() { CondiAdressSelectWindow.CondiAddress };
            }
            // Started without awaiting, so InitCondition returns before registration finishes.
            RegisterConditionServer(address, counter, account);
        }

        private async Task RegisterConditionServer(List<string> addressList, Counter counter, BrokerAccount account)
        {
            // Nothing is registered when the trade caller is not valid.
            if (!_tradeCaller.IsValid)
            {
                return;
            }
            var cfg = _tradeCaller.AdapterCfg;
            if (cfg.TradeAdapterCfgEx == null)
            {
                AppService.ConsoleEvent.InvokePrintLogMessage("采集监管信息失败，无法使用损盈单！", account);
                return;
            }
            var exCfg = cfg.TradeAdapterCfgEx;
            var req = new CondiLoginReq()
            {
                client_id = cfg.BrokerAccount,
                trade_password = cfg.Password,
                qsid = counter.OutCompanyID,
                wtid = counter.OutCounterID,
                hardware_info = exCfg.SystemInfo,
                client_info = $"mac={_tradeCaller.AdapterCfg.Mac}",
                counter_type = counter.CounterType,
                Account = account
            };
            if (_tradeCaller.BrokerAccount.GetCounterType() == CounterType.LTS)
            {
                // For LTS accounts the hardware info joins three fields with '^', for example
                // "S^I^R" from system info, integrity and result.
                req.hardware_info = $"{exCfg.SystemInfo}^{exCfg.SysInfoIntegrity}^{exCfg.SysInfoResult}";
            }
            // HXStock counters skip the condition server's init and may go on with no address; all
            // other types need at least one address.
            if (counter.CounterType == CounterType.HXStock)
            {
                req.is_need_init = false;
            }
            else
            {
                if (addressList == null || addressList.Count == 0)
                {
                    LogHelper.Trade.LogError($"Condition address is Null");
                    return;
                }
            }
            LogHelper.Trade.LogInfo("Begin CondiRequest.Init");
            var result = await AppService.GetService<IConditionRequestService>().Init(req, addressList, account).ConfigureAwait(false);
            LogHelper.Trade.LogInfo("End CondiRequest.Init " + result);

            // After init, running condition orders and stop orders are fetched, 30 each, for all
            // products and for stock.
            await AppService.GetService<ICondiOrderOpService>().Get(account, ConditionStatus.Running, 30, "", ProductClass.All);
            await AppService.GetService<ICondiOrderOpService>().Get(account, ConditionStatus.Running, 30, "", ProductClass.Stock);
            await AppService.GetService<IStopOrderOpService>().Get(account, ConditionStatus.Running, 30, "", ProductClass.All);
            await AppService.GetService<IStopOrderOpService>().Get(account, ConditionStatus.Running, 30, "", ProductClass.Stock);
        }

        private void SetCbas(ICompany company, Counter counter)
        {
            // With more than one caller registered, the trade type is cleared.
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 1)
            {
                CbasCenter.CbasTradeType = string.Empty;
                return;
            }
            // Simulated companies get "MoNiSDK", or "MoNiContest" for that company ID; a counter
            // named "SNqh" gets its own type, and everything else gets an empty string.
            if (CompanyCollection.IsMoNi(company.CompanyID))
            {
                CbasCenter.CbasTradeType = "MoNiSDK";
                if (company.CompanyID == "MoNiContest")
                {
                    CbasCenter.CbasTradeType = "MoNiContest";
                }
            }
            else if (counter.CounterName == "SNqh")
            {
                CbasCenter.CbasTradeType = "SNqh";
            }
            else
            {
                CbasCenter.CbasTradeType = string.Empty;
            }
        }
    }
}
