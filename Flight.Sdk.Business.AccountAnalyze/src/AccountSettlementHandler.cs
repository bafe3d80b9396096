/*
 * Runs an analysis that fetches daily settlement text through the account's trade caller, parses
 * and caches each trading day, uploads the cached range and waits for the remote calculation to
 * finish. StartAnalyzeAsync works out the day range, GetSettlementTimeSpan lists the trading days
 * newest first, and HandleSettlement runs RequestSettlement and then UploadSettlement. Progress
 * flows through RequestSettlementProgressing from the shared _currentProgressValue, capped at 99,
 * and the outcome through the success and error events. The static _isReCalculating flag is shared
 * by every instance. The manager's exit event disposes the handler, cancelling the token that
 * RequestSettlement checks before each day.
 */
using Flight.Base;
using Flight.TradeCenter;
using Flight.TradeCore;
using Privotec.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.NewProtocol;

namespace Flight.Sdk.Business.AccountAnalyze
{
    /// <summary>
    /// Instances are created inside this assembly for one account; the constructor subscribes to
    /// the manager's exit event, and Dispose removes that subscription.
    /// </summary>
    public class AccountSettlementHandler : IAccountAnalyze, IDisposable
    {
        public event Action RequestSettlementSuccess;
        /// <summary>
        /// The bool is isNewUser when a fetch or upload stage of HandleSettlement fails, and false
        /// when StartAnalyzeAsync catches an exception.
        /// </summary>
        public event Action<bool> RequestSettlementError;
        /// <summary>
        /// Receives values from 0 to 99; completion is signalled by RequestSettlementSuccess, not
        /// by reaching 100.
        /// </summary>
        public event Action<double> RequestSettlementProgressing;

        /// <summary>
        /// When set, both ends of the range come from BeginDate and EndDate, settlement text is
        /// read from files in SettlementDir instead of the trade caller, and the day cap and
        /// local-cache checks are skipped.
        /// </summary>
        public DebugArg MockArg { get; set; }
        /// <summary>
        /// Start day as yyyyMMdd, used only when the user is not new and no recalculation start
        /// applies.
        /// </summary>
        public string DefaultStartTime { get; set; }
        /// <summary>
        /// Accepted as either yyyyMMdd or yyyy-MM-dd; text that parses as neither is ignored.
        /// </summary>
        public string DefaultEndTime { get; set; }
        /// <summary>
        /// True makes RequestSettlement pause one second before each fetched day, and is passed on
        /// to SetIsProcessing.
        /// </summary>
        public bool IsBackgroundAnalyze { get; set; }

        private AccountAnalyzeLuaParse _luaParse;
        /// <summary>
        /// Static, so a recalculation requested on one handler forces noLimit on later
        /// StartAnalyzeAsync calls in any instance until a run with trading days finishes without
        /// error.
        /// </summary>
        private static bool _isReCalculating;

        /// <summary>
        /// Default cap on trading days per run when noLimit is false; an integer under the config
        /// key MAXREQUESTCOUNT overrides it.
        /// </summary>
        private const int MAXREQUESTCOUNT = 300;
        /// <summary>
        /// ReqCalculateStatusWithRetry polls up to this many times, waiting CALCULATEWAITDELAY
        /// milliseconds before each poll, so a status still Calculating after 10 polls fails after
        /// about 80 seconds.
        /// </summary>
        private const int CALCULATERETRYCOUNT = 10;
        private const int CALCULATEWAITDELAY = 8000;

        private readonly BrokerAccount _currentAccount;
        /// <summary>
        /// Kept here so steps in different methods continue from the last reported value; each ++
        /// adds one point for a setup, upload or poll step.
        /// </summary>
        private double _currentProgressValue;
        /// <summary>
        /// Replaced on each StartAnalyzeAsync and cancelled by Dispose; RequestSettlement checks it
        /// before each day.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        internal AccountSettlementHandler(BrokerAccount account)
        {
            _currentAccount = account;
            AccountAnalyzeManager.Instance.ExitAccountAnalyze += OnExitAccountAnalyze;
        }

        /// <summary>
        /// noLimit true removes the day cap and makes GetSettleBeginTime start from the date of the
        /// last uploaded result.
        /// </summary>
        public async Task StartAnalyzeAsync(bool noLimit)
        {
            // Once a recalculation is pending, later calls keep noLimit true whatever they pass;
            // otherwise this call's value is stored for them.
            if (_isReCalculating)
            {
                noLimit = _isReCalculating;
            }
            else
            {
                _isReCalculating = noLimit;
            }

            _cancelTokenSource = new CancellationTokenSource();

            // The work runs as a long-running task under the new token; any exception inside it is
            // logged and reported as RequestSettlementError(false).
            await Task.Factory.StartNew(async () =>
             {
                 try
                 {
                 var tuple = await GetSettleBeginTime(_currentAccount, DefaultStartTime, noLimit);
                 var dtBegin = tuple.Item1;
                 var isNewUser = tuple.Item2;

                 // Yesterday by server time is the default end, so today's settlement is not
                 // requested unless a later step moves the end.
                 DateTime dtEnd = DateTimeService.ServerTime.Date.AddDays(-1);

                 // 从支持库获取最新的交易日
                 var tdCaller = TradeCallerManager.Get(_currentAccount);
                 if (tdCaller != null)
                 {
                     // When the trade caller reports its current trading day, the day before it
                     // replaces the server-time default as the last day requested.
                     var tradeDayResult = await tdCaller.GetTradeLoginInfo();
                     if (tradeDayResult != null && !tradeDayResult.IsError && tradeDayResult.Data != null)
                     {
                         var tradeDay = tradeDayResult.Data.TradingDay;
                         // A MinValue trading day means none was reported, so the server-time
                         // default stays.
                         if (DateTime.Compare(tradeDay, DateTime.MinValue) != 0)
                         {
                             dtEnd = tradeDay.AddDays(-1);
                         }
                     }
                 }

                 // A recalculation range from the page ends no later than the broker's last closed day.
                 if (DateTime.TryParseExact(DefaultEndTime, new[] { "yyyyMMdd", "yyyy-MM-dd" }, CultureInfo.CurrentCulture, DateTimeStyles.None, out var pageEnd) && pageEnd < dtEnd)
                 {
                     dtEnd = pageEnd;
                 }

                 // Debug input overrides both ends and lifts the day cap.
                 if (MockArg != null)
                 {
                     dtBegin = MockArg.BeginDate;
                     dtEnd = MockArg.EndDate;
                     noLimit = true;
                 }

                 // The list runs newest first, so Last() is the start day and First() the end day
                 // in the log and in the upload range.
                 var tradeDayList = await GetSettlementTimeSpan(dtBegin, dtEnd, noLimit);
                 if (tradeDayList.Any())
                 {
                     LogHelper.Trade.LogInfo("HandleSettlement startdate:" + tradeDayList.Last().ToString("yyyyMMdd") + " enddate:" + tradeDayList.First().ToString("yyyyMMdd"));
                     var result = await HandleSettlement(tradeDayList, isNewUser);
                     if (!result.IsError)
                     {
                         RequestSettlementSuccess?.Invoke();
                         _isReCalculating = false;
                     }
                 }
                 else
                 {
                     // A range with no trading days still counts as success; processing is cleared
                     // here because HandleSettlement, which normally clears it, is not called.
                     RequestSettlementSuccess?.Invoke();
                     AccountAnalyzeManager.Instance.SetIsProcessing(false, false);
                 }
                 }
                 catch (Exception ex)
                 {
                     LogHelper.Trade.LogError(ex.ToString());
                     RequestSettlementError?.Invoke(false);
                 }
             }, _cancelTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }


        /// <summary>
        /// Fetches and caches each day, then uploads the whole range; the first failing stage logs,
        /// raises RequestSettlementError with isNewUser and returns -1. The finally block disposes
        /// the parser created here and clears the processing flag on every path, including
        /// exceptions.
        /// </summary>
        private async Task<ResultInfo> HandleSettlement(List<DateTime> tradeDayList, bool isNewUser)
        {
            try
            {
                UpdateProgress(++_currentProgressValue);
                AccountAnalyzeManager.Instance.SetIsProcessing(true, IsBackgroundAnalyze);
                // A new parser for each run, so its Lua script is loaded again per run and its
                // resources are freed in the finally block.
                _luaParse = new AccountAnalyzeLuaParse();

                var handleSettlementResult = await RequestSettlement(tradeDayList);
                if (handleSettlementResult.IsError)
                {
                    LogHelper.Trade.LogError(handleSettlementResult.ErrorMsg);
                    RequestSettlementError?.Invoke(isNewUser);
                    return new ResultInfo(-1, handleSettlementResult.ErrorMsg);
                }

                var counter = CompanyCollection.GetCounter(_currentAccount);
                var qsid = counter.OutCompanyID;
                var wtid = counter.OutCounterID;

                // The upload range spans the oldest to the newest listed day, even when days
                // inside it were skipped or had no settlement.
                var uploadInfo = new CapitalUploadInfo
                {
                    AccountID = _currentAccount.AccountID,
                    UserId = CurrentToken.Info.UserID,
                    StartDate = tradeDayList.Last().ToString(AccountAnalyzeLuaParse.SETTLEMENTDATEFORMAT),
                    EndDate = tradeDayList.First().ToString(AccountAnalyzeLuaParse.SETTLEMENTDATEFORMAT),
                    Qsid = qsid,
                    Wtid = wtid,
                };

                var handleUploadResult = await UploadSettlement(uploadInfo);
                if (handleUploadResult.IsError)
                {
                    LogHelper.Trade.LogError(handleUploadResult.ErrorMsg);
                    RequestSettlementError?.Invoke(isNewUser);
                    return new ResultInfo(-1, handleUploadResult.ErrorMsg);
                }
                return new ResultInfo(0, "ok");
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return new ResultInfo(-1, "RequestSettlement has exception");
            }
            finally
            {
                _luaParse?.Dispose();
                AccountAnalyzeManager.Instance.SetIsProcessing(false);
            }
        }

        /// <summary>
        /// Walks the days newest first and spreads 95 progress points over them: with 10 days the
        /// step is 9.5, so the days report 10, 19, 29 and so on up to 95.
        /// </summary>
        private async Task<ResultInfo> RequestSettlement(List<DateTime> tradeDayList)
        {
            var accountID = _currentAccount.AccountID;

            var counter = CompanyCollection.GetCounter(_currentAccount);
            var qsid = counter.OutCompanyID;
            var wtid = counter.OutCounterID;

            int count = 0;
            try
            {
                double step = (double)95 / tradeDayList.Count;
                // Starts at MaxValue so the first day always qualifies. When a request returns a
                // settlement dated earlier than asked, that date is stored and later list days on
                // or after it are skipped: asking for one day and getting the previous trading
                // day's settlement means that previous day is not requested again.
                var realTradeDay = DateTime.MaxValue;
                foreach (var tradeDay in tradeDayList)
                {
                    if (_cancelTokenSource.IsCancellationRequested)
                    {
                        return new ResultInfo(-1, "HandleSettlement has been canceled");
                    }
                    UpdateProgress(Math.Ceiling(++count * step));

                    // Debug runs fetch every day; otherwise a day is fetched only when it is
                    // before realTradeDay and not already in the local cache.
                    if (MockArg != null
                        || (DateTime.Compare(tradeDay.Date, realTradeDay.Date) < 0
                        && !AccountAnalyzeDbManager.Instance.ExistLocalCache(accountID, qsid, wtid, tradeDay.ToString("yyyyMMdd"))))
                    {
                        if (IsBackgroundAnalyze)
                        {
                            await Task.Delay(1000);      //上传文件错开时间，避免过度消耗网络资源
                        }
                        var result = await DoHandleSettlementOnce(tradeDay);
                        if (result.IsError)
                        {
                            return new ResultInfo(-1, result.ErrorMsg);
                        }
                        else
                        {
                            // MinValue means no earlier-dated settlement came back, so
                            // realTradeDay keeps its value.
                            if (result.Data != DateTime.MinValue)
                            {
                                realTradeDay = result.Data;
                            }
                        }
                    }
                }

                return new ResultInfo(0, "ok");
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return new ResultInfo(-1, "HandleSettlement has exception");
            }
        }

        /// <summary>
        /// Requests one day with three tries and parses it; an empty settlement is not an error and
        /// yields MinValue. The returned date is the parsed settlement's own date only when it is
        /// earlier than the requested day, which is what RequestSettlement stores as realTradeDay.
        /// </summary>
        private async Task<ResultInfo<DateTime>> DoHandleSettlementOnce(DateTime reqDate)
        {
            try
            {
                var reqSettlementResult = await ReqSettlementWithRetry(_currentAccount, reqDate, 3);
                if (reqSettlementResult.IsError)
                {
                    return new ResultInfo<DateTime>(-1, "req settlement error");
                }

                if (string.IsNullOrEmpty(reqSettlementResult.Data))
                {
                    return new ResultInfo<DateTime>(0, "settlement is empty", DateTime.MinValue);
                }
                // Debug runs parse outside release mode, so ParseSettlement skips its cache and
                // switch checks.
                var releaseMode = MockArg == null;
                var settlementAccount = await _luaParse.ParseSettlement(_currentAccount, reqSettlementResult.Data, reqDate, releaseMode);
                if (settlementAccount != null && DateTime.TryParseExact(settlementAccount.Date, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var date) && date.Date < reqDate.Date)
                {
                    return new ResultInfo<DateTime>(0, "ok", date);
                }
                return new ResultInfo<DateTime>(0, "ok", DateTime.MinValue);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return new ResultInfo<DateTime>(-1, $"DoHandleSettlementOnce has exception");
            }
        }

        /// <summary>
        /// Builds one JSON object holding the account header from FillAccountInfo and, for each of
        /// five settlement tables, every cached row in the range merged into one array keyed by the
        /// table's description. The calculate status is polled only after a successful upload; a
        /// failed upload or a failed status both give -1.
        /// </summary>
        private async Task<ResultInfo> UploadSettlement(CapitalUploadInfo capitalUploadInfo)
        {
            try
            {
                var capitalJobject = new JObject();
                capitalJobject["account"] = capitalUploadInfo.AccountID;
                capitalJobject["usrid"] = capitalUploadInfo.UserId;
                capitalJobject["startdate"] = capitalUploadInfo.StartDate;
                capitalJobject["enddate"] = capitalUploadInfo.EndDate;
                capitalJobject["qsid"] = capitalUploadInfo.Qsid;
                capitalJobject["wtid"] = capitalUploadInfo.Wtid;

                var accountKey = AccountAnalyzeDbManager.Instance.GetAccountKey(capitalUploadInfo.AccountID, capitalUploadInfo.Qsid, capitalUploadInfo.Wtid);
                // Returns before any table is queried when no cached account rows exist for the
                // range.
                var result = FillAccountInfo(ref capitalJobject, capitalUploadInfo);
                if (result.IsError)
                {
                    return result;
                }

                var tables = new List<SettlementType>(5)
                { SettlementType.Asset,
                    SettlementType.BankFuturesSerial,
                    SettlementType.PositionDetail,
                    SettlementType.ClosePosition,
                    SettlementType.TradeDetail
                };
                foreach (var table in tables)
                {
                    var results = AccountAnalyzeDbManager.Instance.Query(table, accountKey, capitalUploadInfo.StartDate, capitalUploadInfo.EndDate);

                    // Each table key gets an empty array first, so a table with no cached rows
                    // still appears in the upload.
                    capitalJobject[table.GetDescription()] = new JArray();
                    foreach (var tableResult in results)
                    {
                        // Each cached row's Content holds a JSON array whose elements are appended
                        // one by one, so the tables are flat arrays rather than arrays of arrays.
                        var resultJsonA = JsonConvert.DeserializeObject(tableResult.Content) as JArray;
                        var resultJArray = capitalJobject[table.GetDescription()] as JArray;
                        foreach (var childItem in resultJsonA.Children())
                        {
                            resultJArray.Add(childItem);
                        }
                    }
                }

                UpdateProgress(++_currentProgressValue);

                if (await AccountAnalyzeWebHelper.UploadToCapital(capitalUploadInfo.UserId, capitalUploadInfo.AccountID, capitalUploadInfo.Qsid, capitalUploadInfo.Wtid, capitalJobject))
                {
                    //调用募集端接口重新计算
                    if (!await ReqCalculateStatusWithRetry(_currentAccount, CALCULATERETRYCOUNT))
                    {
                        return new ResultInfo(-1, "get calculate status error");
                    }
                    return new ResultInfo(0, "ok");
                }
                return new ResultInfo(-1, "upload to capital error");
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                return new ResultInfo(-1, "UploadSettlement has exception");
            }
        }

        /// <summary>
        /// Name and currency come from the first cached account row. The rows are then grouped, in
        /// the order QueryAccounts returns them, into runs of neighbouring rows with the same
        /// ZhuBi, each written to mtm_list with its first and last date: values A, A, B over three
        /// days give an entry A for days one to two and an entry B for day three.
        /// </summary>
        private ResultInfo FillAccountInfo(ref JObject capitalJobject, CapitalUploadInfo capitalUploadInfo)
        {
            var accountKey = AccountAnalyzeDbManager.Instance.GetAccountKey(capitalUploadInfo.AccountID, capitalUploadInfo.Qsid, capitalUploadInfo.Wtid);
            var settlementAccountList = AccountAnalyzeDbManager.Instance.QueryAccounts(accountKey, capitalUploadInfo.StartDate, capitalUploadInfo.EndDate);
            if (settlementAccountList == null || !settlementAccountList.Any())
            {
                LogHelper.Trade.LogError("settleAccount not exist");
                return new ResultInfo(-1, "settleAccount not exist");
            }
            capitalJobject["name"] = settlementAccountList.First().AccountName;
            capitalJobject["currency"] = settlementAccountList.First().Currency;
            capitalJobject["mtm_list"] = new JArray();

            string zhubi = null;
            string startDate = null;
            string endDate = null;

            for (int i = 0; i < settlementAccountList.Count; i++)
            {
                var account = settlementAccountList[i];
                var accountZhubi = account.ZhuBi;
                // While no ZhuBi is held, which includes after an empty one, the row starts a new
                // run and nothing is written for earlier rows.
                if (string.IsNullOrEmpty(zhubi))
                {
                    zhubi = accountZhubi;
                    startDate = account.Date;
                    endDate = account.Date;
                }
                else if (accountZhubi == zhubi)
                {
                    endDate = account.Date;
                }
                else if (accountZhubi != zhubi)
                {
                    var zhubiObject = new JObject();
                    zhubiObject["startdate"] = startDate;
                    zhubiObject["enddate"] = endDate;
                    zhubiObject["mtm"] = zhubi;
                    (capitalJobject["mtm_list"] as JArray).Add(zhubiObject);
                    startDate = account.Date;
                    endDate = account.Date;
                    zhubi = accountZhubi;
                }

                // The run still open at the last row is written here, so a single row yields one
                // entry.
                if (i == settlementAccountList.Count - 1)
                {
                    var zhubiObject = new JObject();
                    zhubiObject["startdate"] = startDate;
                    zhubiObject["enddate"] = endDate;
                    zhubiObject["mtm"] = zhubi;
                    (capitalJobject["mtm_list"] as JArray).Add(zhubiObject);
                }
            }

            return new ResultInfo(0, "ok");
        }

        /// <summary>
        /// Recurses with count reduced by one while the status is Calculating; CalculatingFailed,
        /// an exception or a count of zero gives false, and any other status gives true. Each
        /// attempt adds a progress point and waits CALCULATEWAITDELAY before asking.
        /// </summary>
        internal async Task<bool> ReqCalculateStatusWithRetry(BrokerAccount account, int count)
        {
            try
            {
                if (count <= 0)
                {
                    return false;
                }

                UpdateProgress(++_currentProgressValue);
                await Task.Delay(CALCULATEWAITDELAY);
                var userID = CurrentToken.Info.UserID;
                var accountID = account.AccountID;
                var counter = CompanyCollection.GetCounter(account);
                var calculateStatus = await AccountAnalyzeWebHelper.GetCalculateStatus(userID, accountID, counter.OutCompanyID, counter.OutCounterID);
                if (calculateStatus == CalculateStatus.CalculatingFailed)
                {
                    LogHelper.Trade.LogWarn("GetCalculateStatus Failed");
                    return false;
                }
                if (calculateStatus == CalculateStatus.Calculating)
                {
                    LogHelper.Trade.LogWarn("GetCalculateStatus Calculating");
                    return await ReqCalculateStatusWithRetry(account, --count);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogWarn("ReqCalculateStatusWithRetry exception:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Debug runs return the next mock file's text without using the trade caller or the count.
        /// Error -5 returns success with no data, so the day counts as empty; -2 and -3 wait two
        /// seconds before retrying; other errors retry at once. With count 3, three failed tries
        /// end in an error result.
        /// </summary>
        internal async Task<ResultInfo<string>> ReqSettlementWithRetry(BrokerAccount account, DateTime tradeDate, int count)
        {
            if (MockArg != null)
            {
                var mockSettlement = GetDebugSettlement();
                return new ResultInfo<string>(0, "ok", mockSettlement);
            }
            if (count <= 0)
            {
                return new ResultInfo<string>(-1, $"all ReqSettlement retries are error");
            }

            var tdCaller = TradeCallerManager.Get(account);
            if (tdCaller == null)
            {
                return new ResultInfo<string>(-1, $"account:{account} can not get tradeCaller");
            }
            // TradingDay is the day as an eight-digit integer in year, month, day order.
            var getSettlementArg = new GetSettlementInfoArg { TradingDay = int.Parse(tradeDate.ToString("yyyyMMdd")) };
            var result = await tdCaller.GetSettlementInfo(getSettlementArg);
            if (result.IsError)
            {
                LogHelper.Trade.LogWarn(string.Format("GetSettlementInfo date：{0} error {1} {2} ", tradeDate.ToString("yyyyMMdd"), result.ErrorNo, result.ErrorMsg));
                if (result.ErrorNo == -5)
                {
                    return new ResultInfo<string>(0, "request date settlementInfo error, just skip");
                }
                else if (result.ErrorNo == -2 || result.ErrorNo == -3)
                {
                    LogHelper.Trade.LogWarn("GetSettlementInfo trigger flow control,wait some time." + "account:" + account.AccountID + " tradeDate:" + tradeDate.ToString("yyyyMMdd"));
                    await Task.Delay(2000);
                }
                return await ReqSettlementWithRetry(account, tradeDate, --count);
            }
            return new ResultInfo<string>(0, "ok", result.Data);
        }

        /// <summary>
        /// Returns the start day and whether the user is new, meaning the first-upload lookup gave
        /// no date. When recalculating, the start is that lookup's date if it parses as yyyy-MM-dd.
        /// Otherwise a non-new user with a valid yyyyMMdd default starts there, and anyone else
        /// starts at the later of the reported open date and a fixed floor.
        /// </summary>
        internal static async Task<Tuple<DateTime, bool>> GetSettleBeginTime(BrokerAccount account, string defaultStartTime, bool isReCalculate = false)
        {
            var userID = CurrentToken.Info.UserID;
            var accountID = account.AccountID;
            var counter = CompanyCollection.GetCounter(account);
            var firstUploadDate = await AccountSdkHelper.RequestFirstUploadDate(userID, accountID, counter?.OutCompanyID, counter?.OutCounterID);
            var isNewUser = string.IsNullOrEmpty(firstUploadDate?.Item1);
            if (isReCalculate)
            {
                //重算开始时间为最后一次出具的结算结果
                var last = firstUploadDate?.Item1;
                if (DateTime.TryParseExact(last, "yyyy-MM-dd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var lastDate))
                {
                    return new Tuple<DateTime, bool>(lastDate, isNewUser);
                }
            }

            DateTime dtBegin;
            if (isNewUser || !DateTime.TryParseExact(defaultStartTime, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var begin))
            {
                DateTime dtOpenDate = DateTime.ParseExact("20210101", "yyyyMMdd", CultureInfo.CurrentCulture);
                // 从支持库获取用户的开户日期
                var tdCaller = TradeCallerManager.Get(account);
                if (tdCaller != null)
                {
                    var userInfoResult = await tdCaller.GetInvestorInfo();
                    if (userInfoResult != null && !userInfoResult.IsError && userInfoResult.Data != null)
                    {
                        // The fixed floor is kept when no open date is reported or the reported
                        // one is earlier.
                        dtOpenDate = userInfoResult.Data.OpenDate > dtOpenDate ? userInfoResult.Data.OpenDate : dtOpenDate;
                    }
                }

                dtBegin = dtOpenDate;
            }
            else
            {
                dtBegin = begin;
            }
            return new Tuple<DateTime, bool>(dtBegin, isNewUser);
        }

        /// <summary>
        /// Walks backward from dtEnd to dtBegin inclusive and keeps only trading days, so the list
        /// is newest first and is empty when dtBegin is after dtEnd. Without noLimit it stops at
        /// the cap: with a cap of 300, trading days older than the 300th are dropped.
        /// </summary>
        private async Task<List<DateTime>> GetSettlementTimeSpan(DateTime dtBegin, DateTime dtEnd, bool noLimit)
        {
            var tradeDayList = new List<DateTime>();
            int maxCount = GetMaxRequestCount();
            while (DateTime.Compare(dtBegin.Date, dtEnd.Date) <= 0)
            {
                if (await TradeDate.IsTradeDay(dtEnd))
                {
                    tradeDayList.Add(dtEnd);
                }

                if (tradeDayList.Count >= maxCount && !noLimit)
                {
                    break;
                }

                dtEnd = dtEnd.AddDays(-1);
            }

            return tradeDayList;
        }

        /// <summary>
        /// Caps at 99 and stores the result, so later ++ increments build on the capped value.
        /// </summary>
        private void UpdateProgress(double value)
        {
            if (value >= 99)
            {
                value = 99;
            }
            _currentProgressValue = value;
            RequestSettlementProgressing?.Invoke(value);
        }

        /// <summary>
        /// A config value that isn't an integer falls back to MAXREQUESTCOUNT.
        /// </summary>
        private int GetMaxRequestCount()
        {
            if (int.TryParse(AccountAnalyzeConfig.Instance.GetValue("MAXREQUESTCOUNT"), out int count))
            {
                return count;
            }
            return MAXREQUESTCOUNT;
        }

        /// <summary>
        /// Returns one file's text per call and advances FileIndex, so successive days read
        /// successive files in the order Directory.GetFiles gives them; a missing folder or an
        /// index past the end yields null, which DoHandleSettlementOnce treats as an empty
        /// settlement.
        /// </summary>
        private string GetDebugSettlement()
        {
            if (string.IsNullOrEmpty(MockArg.SettlementDir) || !Directory.Exists(MockArg.SettlementDir))
            {
                return null;
            }
            var files = Directory.GetFiles(MockArg.SettlementDir);
            if (MockArg.FileIndex < 0 || MockArg.FileIndex >= files.Length)
            {
                return null;
            }
            var targetFile = files[MockArg.FileIndex++];
            if (File.Exists(targetFile))
            {
                return File.ReadAllText(targetFile);
            }
            return null;
        }

        /// <summary>
        /// Clears the processing flag and disposes, which cancels the token that the fetch loop
        /// checks.
        /// </summary>
        private void OnExitAccountAnalyze()
        {
            AccountAnalyzeManager.Instance.SetIsProcessing(false);
            Dispose();
        }

        #region Dispose

        private bool disposedValue = false;

        /// <summary>
        /// Unsubscribes from the exit event and cancels the token; disposedValue makes further
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    AccountAnalyzeManager.Instance.ExitAccountAnalyze -= OnExitAccountAnalyze;
                    _cancelTokenSource?.Cancel();
                    _cancelTokenSource?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Debug settings for one run; GetDebugSettlement advances FileIndex on each read.
    /// </summary>
    public class DebugArg
    {
        public string SettlementDir { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public int FileIndex { get; set; }
    }

    /// <summary>
    /// Values for one upload; StartDate and EndDate are in SETTLEMENTDATEFORMAT.
    /// </summary>
    class CapitalUploadInfo
    {
        public string AccountID { get; set; }
        public string UserId { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Qsid { get; set; }   //券商编码
        public string Wtid { get; set; }   //网元id
    }
}
