/*
 * Drives a KSFT trader session behind ITradeAdapter. Create wires the native callbacks once,
 * Connect starts the session, and Init blocks on the login key until Trader_OnRspUserLogin settles
 * it. Each request gets an id from NextID, and the caller then blocks in ResponseWaitFor under a
 * string key. The callbacks fill that key: "o"+OrderRef for orders, "c"+OrderSysID for cancels,
 * and the request id for queries, which arrive row by row through Row. Contract rows also refresh
 * ContractDict, which GetPosition reads for multipliers. Stop and Dispose set isStopped so that
 * later queries, orders and cancels are refused.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flight.TradeCore.Ctp;
using KSFT;

namespace Flight.TradeCore
{
    /// <summary>
    /// The Kingstar counter (CounterType.KSYS, also spelt KSFT) over the KSFT trading API: login,
    /// orders and cancels, the account, position, order, trade and contract queries, and the order
    /// and trade reports. Its fields carry the CTP flag codes. What the counter does not offer
    /// answers "不支持".
    /// </summary>
    public class KSFTTradeAdapter : ITradeAdapter
    {
        /// <summary>
        /// Key under which Trader_OnRspUserLogin posts the login outcome and Init waits for it.
        /// </summary>
        private const string LoginKey = "login";
        /// <summary>
        /// Shared by the request methods, which wait, and the native callbacks, which post; a key
        /// built on one side must match the key built on the other exactly.
        /// </summary>
        private readonly ResponseWaitFor waitFor = new ResponseWaitFor();
        /// <summary>
        /// Created lazily by Create and nulled by Dispose; while it is null, Query, SendOrder and
        /// CancelOrder return the logged-out error without sending anything.
        /// </summary>
        private KSFTTraderAdapter trader;
        /// <summary>
        /// Each query's id is also its wait key, so ids must stay distinct within the process.
        /// </summary>
        private int requestID;
        /// <summary>
        /// Seeded from the login reply's MaxOrderRef and raised once per SendOrder. E.g.
        /// MaxOrderRef "12" makes the next order's reference 13; an unparsable value leaves 0, so
        /// the next reference is 1.
        /// </summary>
        private int orderRef;
        /// <summary>
        /// frontID and sessionID from login identify this session; an order matching both is marked
        /// Local, and any other order is Outside.
        /// </summary>
        private int frontID;
        private int sessionID;
        /// <summary>
        /// Set false by Init and true by Stop and Dispose; checked before every query, order and
        /// cancel is sent.
        /// </summary>
        private bool isStopped;

        public TradeAdapterCfg AdapterCfg { get; set; }

        public TradeLoginInfo LoginInfo { get; set; }

        public Dictionary<string, ContractInfo> ContractDict { get; } = new Dictionary<string, ContractInfo>();

        public event Action<string> OnConnected;
        public event Action<string> OnDisConnected;
        public event Action<OrderInfo> OnOrderChanged;
        public event Action<TransactionInfo> OnTransactionChanged;
        public event Action<TradeErrorType, string> OnError;
        public event Action<bool> HasInited;
        public event Action OnBankBrokerChanged;
        public event Action<TradeMsg> Notify;

        /// <summary>
        /// Interlocked gives concurrent callers distinct ids; the first call returns 1.
        /// </summary>
        private int NextID() { return Interlocked.Increment(ref requestID); }

        /// <summary>
        /// Error code -1 with a fixed message and default data, shared by every operation this
        /// counter lacks.
        /// </summary>
        private static ResultInfo<T> Unsupported<T>() { return new ResultInfo<T>(-1, "金仕达柜台不支持该功能", default(T)); }

        /// <summary>
        /// Create returns early once a trader exists, so repeated calls reuse it; after Dispose a
        /// new trader is built.
        /// </summary>
        public void Connect()
        {
            Create();
            trader.Init();
        }

        /// <summary>
        /// Handlers are attached before RegisterFront and before Init is called in Connect, so the
        /// first connect and login replies already have subscribers. Logs go to a folder per
        /// account, and a null BrokerAccount falls back to the base folder.
        /// </summary>
        private void Create()
        {
            if (trader != null)
            {
                return;
            }
            trader = new KSFTTraderAdapter(Path.Combine("KingstarLog", AdapterCfg.BrokerAccount ?? string.Empty));
            trader.OnFrontConnected += Trader_OnFrontConnected;
            trader.OnFrontDisconnected += reason => OnDisConnected?.Invoke(AdapterCfg.Address);
            trader.OnRspUserLogin += Trader_OnRspUserLogin;
            // An insert reply posts the counter's error id under "o"+OrderRef, ending the
            // SendOrder that waits on that reference.
            trader.OnRspOrderInsert += (field, info, id, last) => waitFor.AddWhole<string>("o" + field.OrderRef, info.ErrorID, "KSFT:" + info.ErrorMsg);
            // A cancel reply posts under "c"+OrderSysID, the key CancelOrder waits on.
            trader.OnRspOrderAction += (field, info, id, last) => waitFor.AddWhole<object>("c" + field.OrderSysID, info.ErrorID, "KSFT:" + info.ErrorMsg);
            trader.OnRtnOrder += Trader_OnRtnOrder;
            // Trade reports are only mapped and forwarded; no request waits on them.
            trader.OnRtnTrade += trade => OnTransactionChanged?.Invoke(GetTransaction(trade));
            // Query replies go through Row keyed by the request id; a null field still passes its
            // isLast flag, so an empty result closes the list.
            trader.OnRspQryTradingAccount += (f, info, id, last) => Row(f == null ? null : GetAsset(f), info, id, last);
            trader.OnRspQryInvestorPosition += (f, info, id, last) => Row(f == null ? null : GetPosition(f), info, id, last);
            trader.OnRspQryOrder += (f, info, id, last) => Row(f == null ? null : GetOrderInfo(f), info, id, last);
            trader.OnRspQryTrade += (f, info, id, last) => Row(f == null ? null : GetTransaction(f), info, id, last);
            trader.OnRspQryInstrument += (f, info, id, last) => Row(f == null ? null : GetContract(f), info, id, last);
            trader.RegisterFront(AdapterCfg.Address);
        }

        public ResultInfo Init()
        {
            if (AdapterCfg == null)
            {
                return new ResultInfo(-1, "交易配置未初始化");
            }
            if (string.IsNullOrWhiteSpace(AdapterCfg.Address))
            {
                return new ResultInfo(-1, "交易连接地址为空");
            }
            if (string.IsNullOrWhiteSpace(AdapterCfg.BrokerAccount) || string.IsNullOrWhiteSpace(AdapterCfg.Password))
            {
                return new ResultInfo(-1, "交易账户或密码为空");
            }
            // Clears an earlier Stop, so queries run again after a re-init.
            isStopped = false;
            Connect();
            var result = waitFor.WaitFor<object>(LoginKey, 10000, "Init");
            // WaitFor's -2 is read as a timeout, reported with advice to pick another line.
            if (result.ErrorNo == -2)
            {
                return new ResultInfo(-1, "连接登录超时,请选择其他线路");
            }
            if (result.IsError)
            {
                return new ResultInfo(result.ErrorNo, result.ErrorMsg);
            }
            // The contract list loads off the caller's thread; HasInited follows that first load.
            Task.Run(() =>
            {
                var contracts = GetContractInfo(new GetContractArg());
                HasInited?.Invoke(!contracts.IsError);
            });
            // Success is returned as soon as login succeeds, before contracts have loaded; code
            // that needs ContractDict filled should wait for HasInited.
            return new ResultInfo(0, "OK");
        }

        /// <summary>
        /// Login is sent on every front connect, so a reconnection logs in again and posts the
        /// login key again.
        /// </summary>
        private void Trader_OnFrontConnected()
        {
            OnConnected?.Invoke(AdapterCfg.Address);
            trader.ReqUserLogin(new ThostFtdcReqUserLoginField
            {
                BrokerID = AdapterCfg.BrokerID,
                UserID = AdapterCfg.BrokerAccount,
                Password = AdapterCfg.Password,
                UserProductInfo = AdapterCfg.AppID
            }, NextID());
        }

        /// <summary>
        /// A failed login or a null field posts the error id under the login key. On success the
        /// session ids and the order-reference base are stored before the key completes, so Init
        /// returns only after they are set.
        /// </summary>
        private void Trader_OnRspUserLogin(ThostFtdcRspUserLoginField field, ThostFtdcRspInfoField info, int id, bool isLast)
        {
            if (info.ErrorID != 0 || field == null)
            {
                waitFor.AddWhole<object>(LoginKey, info.ErrorID, "KSFT:" + info.ErrorMsg);
                return;
            }
            frontID = field.FrontID;
            sessionID = field.SessionID;
            int.TryParse(field.MaxOrderRef, out orderRef);
            LoginInfo = new TradeLoginInfo
            {
                SessionID = field.SessionID.ToString(),
                LoginTime = ConvertHelper.ConvertDateTime(field.TradingDay, field.LoginTime),
                TradingDay = ConvertHelper.ConvertDateTime(field.TradingDay, "00:00:00")
            };
            waitFor.AddWhole<object>(LoginKey, 0, "登录成功");
        }

        /// <summary>
        /// Order reports settle two kinds of wait: a Local order that has an OrderID completes the
        /// SendOrder on its reference, and any order fully cancelled completes the cancel on its
        /// OrderSysID. Every report is then forwarded through OnOrderChanged.
        /// </summary>
        private void Trader_OnRtnOrder(ThostFtdcOrderField field)
        {
            var order = GetOrderInfo(field);
            order.OrderSource = field.FrontID == frontID && field.SessionID == sessionID ? OrderSource.Local : OrderSource.Outside;
            if (order.OrderSource == OrderSource.Local && !string.IsNullOrEmpty(order.OrderID))
            {
                // The counter's first report of this session's order settles the waiting SendOrder.
                if (waitFor.Contains("o" + field.OrderRef) == false)
                {
                    waitFor.AddWhole<string>("o" + field.OrderRef, 0, "OK", order.OrderID);
                }
            }
            // The cancel key uses OrderSysID alone, matching CancelOrder's key built from the
            // first OrderID part.
            if (order.Status == OrderStatus.AllCancelled)
            {
                waitFor.AddWhole<object>("c" + field.OrderSysID, 0, "OK");
            }
            OnOrderChanged?.Invoke(order);
        }

        /// <summary>
        /// Gathers the rows of one query under its request id. An error reply ends the query with
        /// the counter's error, each non-null row is appended, and the isLast reply completes the
        /// list. E.g. three position rows then isLast yields a three-item list.
        /// </summary>
        private void Row<T>(T row, ThostFtdcRspInfoField info, int id, bool isLast) where T : class
        {
            if (info.ErrorID != 0)
            {
                waitFor.AddWhole<List<T>>(id.ToString(), info.ErrorID, "KSFT:" + info.ErrorMsg);
                return;
            }
            if (row != null)
            {
                waitFor.StepAdd(id.ToString(), row);
            }
            if (isLast)
            {
                waitFor.ComplateStepAdd<T>(id.ToString(), 0, "OK");
            }
        }

        /// <summary>
        /// request sends with the given id and returns the API's send code; non-zero means nothing
        /// was sent, so no wait happens. A successful reply with no rows gives an empty list rather
        /// than null.
        /// </summary>
        private ResultInfo<List<T>> Query<T>(Func<int, int> request, string name)
        {
            if (trader == null || isStopped)
            {
                return new ResultInfo<List<T>>(-1, "账号已退出", null);
            }
            int id = NextID();
            if (request(id) != 0)
            {
                return new ResultInfo<List<T>>(-1, "KSFT:请求发送失败", null);
            }
            var result = waitFor.WaitFor<List<T>>(id.ToString(), 5000, name);
            if (!result.IsError && result.Data == null)
            {
                result.Data = new List<T>();
            }
            return result;
        }

        /// <summary>
        /// '1' is Sell; every other code, '0' included, maps to Buy.
        /// </summary>
        private static OrderSide GetOrderSide(char direction)
        {
            return direction == '1' ? OrderSide.Sell : OrderSide.Buy;
        }

        /// <summary>
        /// The CTP order status codes: '0' all traded, '1'/'2' part traded, '3' queueing, '4' not
        /// queueing (refused), '5' cancelled.
        /// </summary>
        private static OrderInfo GetOrderInfo(ThostFtdcOrderField field)
        {
            // Status codes outside the switch leave the order New.
            var status = OrderStatus.New;
            switch (field.OrderStatus)
            {
                case '0': status = OrderStatus.AllDealed; break;
                case '1': case '2': status = OrderStatus.PartialDealed; break;
                case '3': status = OrderStatus.Inserted; break;
                case '4': status = OrderStatus.Rejected; break;
                case '5': status = OrderStatus.AllCancelled; break;
            }
            // OrderID is OrderSysID-ExchangeID-OrderRef, e.g. 123, SHFE and 7 give "123-SHFE-7".
            // It stays empty until OrderSysID is assigned, so such reports do not settle
            // SendOrder. ReportID joins front, session and reference with no separator. A price
            // type of '2' is a limit order; any other code is Market.
            return new OrderInfo
            {
                OrderID = string.IsNullOrWhiteSpace(field.OrderSysID) ? string.Empty : field.OrderSysID + "-" + field.ExchangeID + "-" + field.OrderRef,
                ConfirmID = field.OrderSysID,
                Exchange = ConvertHelper.GetExchange(field.ExchangeID),
                Symbol = field.InstrumentID,
                Price = field.LimitPrice,
                Quantity = field.VolumeTotalOriginal,
                Filled = field.VolumeTraded,
                Offset = ConvertHelper.GetOffset(field.CombOffsetFlag),
                OrderSide = GetOrderSide(field.Direction),
                OrderTime = ConvertHelper.ConvertDateTime(field.InsertDate, field.InsertTime),
                OrderType = field.OrderPriceType == '2' ? OrderType.LMT : OrderType.MKT,
                Status = status,
                Note = field.StatusMsg,
                ReportID = field.FrontID.ToString() + field.SessionID.ToString() + field.OrderRef,
                SessionID = field.SessionID.ToString(),
                FrontID = field.FrontID,
                OrderRef = field.OrderRef,
                HedgeFlag = ConvertHelper.GetHedgeFlag(field.CombHedgeFlag)
            };
        }

        /// <summary>
        /// OrderID is composed just as in GetOrderInfo, so trades match their orders; ExecutionID
        /// and ConfirmID both take TradeID.
        /// </summary>
        private static TransactionInfo GetTransaction(ThostFtdcTradeField trade)
        {
            return new TransactionInfo
            {
                ExecutionID = trade.TradeID,
                ConfirmID = trade.TradeID,
                OrderID = trade.OrderSysID + "-" + trade.ExchangeID + "-" + trade.OrderRef,
                Exchange = ConvertHelper.GetExchange(trade.ExchangeID),
                Symbol = trade.InstrumentID,
                Volume = trade.Volume,
                Price = trade.Price,
                ExecutionTime = ConvertHelper.ConvertDateTime(trade.TradeDate, trade.TradeTime),
                OrderSide = GetOrderSide(trade.Direction),
                Offset = ConvertHelper.GetOffset(trade.OffsetFlag),
                HedgeFlag = ConvertHelper.GetHedgeFlag(trade.HedgeFlag)
            };
        }

        private static AssetInfo GetAsset(ThostFtdcTradingAccountField f)
        {
            return new AssetInfo
            {
                AccountID = f.AccountID,
                PreBalance = f.PreBalance,
                InBalance = f.Deposit,
                OutBalance = f.Withdraw,
                CurrentBalance = f.Balance,
                Available = f.Available,
                Margin = f.CurrMargin,
                FrozenMargin = f.FrozenMargin,
                Commission = f.Commission,
                CloseProfit = f.CloseProfit,
                DropIncome = f.PositionProfit
            };
        }

        private PositionInfo GetPosition(ThostFtdcInvestorPositionField f)
        {
            // The costs are price × volume × multiplier, as CTP's; the averages stay 0 until the
            // contract list has given the multiplier.
            ContractInfo contract;
            lock (ContractDict)
            {
                ContractDict.TryGetValue(f.InstrumentID, out contract);
            }
            // E.g. 2 lots with a multiplier of 10 give 20, so an OpenCost of 80000 gives an
            // OpenAvgPrice of 4000.
            double volume = f.Position * (contract?.Lots ?? 0);
            return new PositionInfo
            {
                Symbol = f.InstrumentID,
                Exchange = ConvertHelper.GetExchange(f.ExchangeID),
                PosSide = f.PosiDirection == '3' ? PosSide.Short : f.PosiDirection == '1' ? PosSide.Net : PosSide.Long,
                HedgeFlag = ConvertHelper.GetHedgeFlag(f.HedgeFlag),
                Position = f.Position,
                TodayPositon = f.TodayPosition,
                Margin = f.UseMargin,
                DropIncome = f.PositionProfit,
                OpenAvgPrice = f.OpenCost.Divide(volume),
                HoldAvgPrice = f.PositionCost.Divide(volume)
            };
        }

        /// <summary>
        /// Each mapped contract replaces its symbol's entry in ContractDict under the same lock
        /// GetPosition takes, so every contract query refreshes the multipliers. An unparsable
        /// ExpireDate becomes 0, and IsTrading is set true for every row.
        /// </summary>
        private ContractInfo GetContract(ThostFtdcInstrumentField f)
        {
            int.TryParse(f.ExpireDate, out int expire);
            var contract = new ContractInfo
            {
                Symbol = f.InstrumentID,
                Exchange = ConvertHelper.GetExchange(f.ExchangeID),
                ContractName = f.InstrumentName,
                ProductClass = f.ProductClass == '2' ? ProductClass.Options : ProductClass.Futures,
                Lots = f.VolumeMultiple,
                PricStep = f.PriceTick,
                ExpireDate = expire,
                IsTrading = true,
                LongMarginRatio = f.LongMarginRatio,
                ShortMarginRatio = f.ShortMarginRatio,
                MaxLimitOrderVolume = f.MaxLimitOrderVolume,
                MinLimitOrderVolume = f.MinLimitOrderVolume
            };
            lock (ContractDict)
            {
                ContractDict[contract.Symbol] = contract;
            }
            return contract;
        }

        /// <summary>
        /// Takes the first account row; an empty reply gives success with null data.
        /// </summary>
        public ResultInfo<AssetInfo> GetAssestInfo()
        {
            var result = Query<AssetInfo>(id => trader.ReqQryTradingAccount(id), "GetAssestInfo");
            return new ResultInfo<AssetInfo>(result.ErrorNo, result.ErrorMsg, result.Data?.FirstOrDefault());
        }

        public ResultInfo<List<OrderInfo>> GetOrderInfo()
        {
            var result = Query<OrderInfo>(id => trader.ReqQryOrder(id), "GetOrderInfo");
            // Queried orders carry no source, so it is set here as in Trader_OnRtnOrder, with the
            // session id compared as a string.
            result.Data?.ForEach(o => o.OrderSource = o.FrontID == frontID && o.SessionID == sessionID.ToString() ? OrderSource.Local : OrderSource.Outside);
            return result;
        }

        public ResultInfo<List<PositionInfo>> GetPositionInfo(bool isNeedArbitrage)
        {
            return Query<PositionInfo>(id => trader.ReqQryInvestorPosition(id), "GetPositionInfo");
        }

        public ResultInfo<List<PositionDetail>> GetPositionDetail(bool isNeedArbitrage)
        {
            return Unsupported<List<PositionDetail>>();
        }

        public ResultInfo<List<TransactionInfo>> GetTransactionInfo()
        {
            return Query<TransactionInfo>(id => trader.ReqQryTrade(id), "GetTransactionInfo");
        }

        /// <summary>
        /// The full instrument list is always queried, which refreshes ContractDict, then filtered
        /// by exact symbol; a null arg or an empty symbol returns every contract.
        /// </summary>
        public ResultInfo<List<ContractInfo>> GetContractInfo(GetContractArg arg)
        {
            var result = Query<ContractInfo>(id => trader.ReqQryInstrument(id), "GetContractInfo");
            if (!result.IsError && arg != null && !string.IsNullOrEmpty(arg.Symbol))
            {
                result.Data = result.Data.FindAll(c => c.Symbol == arg.Symbol);
            }
            return result;
        }

        /// <summary>
        /// Takes a fresh OrderRef, sends the insert and blocks up to 5 seconds on "o"+reference.
        /// That key is completed by an error reply or by the first Local order report carrying an
        /// OrderSysID, whose composed OrderID becomes the data.
        /// </summary>
        public ResultInfo<string> SendOrder(SendOrderArg arg)
        {
            if (trader == null || isStopped)
            {
                return new ResultInfo<string>(-1, "账号已退出", null);
            }
            if (arg == null || string.IsNullOrEmpty(arg.Symbol))
            {
                return new ResultInfo<string>(-1, "参数为空", null);
            }
            // Incremented before sending, so concurrent orders never share a reference.
            string reference = Interlocked.Increment(ref orderRef).ToString();
            // Direction '1' is sell and '0' is buy, mirroring GetOrderSide; price type '1' is
            // market and '2' is limit.
            var field = new ThostFtdcInputOrderField
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                InstrumentID = arg.Symbol,
                ExchangeID = arg.Exchange.ToString(),
                OrderRef = reference,
                Direction = arg.OrderSide == OrderSide.Sell ? '1' : '0',
                CombOffsetFlag = ConvertHelper.ToOffset(arg.Offset),
                CombHedgeFlag = ConvertHelper.ToHedgeFlag(arg.HedgeFlag),
                OrderPriceType = arg.OrderType == OrderType.MKT ? '1' : '2',
                LimitPrice = arg.Price,
                VolumeTotalOriginal = arg.Quantity
            };
            if (trader.ReqOrderInsert(field, NextID()) != 0)
            {
                return new ResultInfo<string>(-1, "KSFT:请求发送失败", null);
            }
            var result = waitFor.WaitFor<string>("o" + reference, 5000, "SendOrder");
            if (result.IsError)
            {
                LogHelper.Trade.LogError("KSFT SendOrder error:" + result.ErrorMsg);
            }
            return result;
        }

        /// <summary>
        /// The order is named by the OrderID SendOrder returned: OrderSysID-ExchangeID-OrderRef.
        /// </summary>
        public ResultInfo CancelOrder(CancelOrderArg arg)
        {
            if (trader == null || isStopped)
            {
                return new ResultInfo(-1, "账号已退出");
            }
            // Only the first two parts are read: OrderSysID then ExchangeID. E.g. "123-SHFE-7"
            // cancels order 123 on SHFE. Fewer than two parts are refused before anything is sent.
            var parts = arg?.OrderID?.Split('-');
            if (parts == null || parts.Length < 2)
            {
                return new ResultInfo(-1, "委托编号格式错误");
            }
            var field = new ThostFtdcInputOrderActionField
            {
                BrokerID = AdapterCfg.BrokerID,
                InvestorID = AdapterCfg.BrokerAccount,
                OrderSysID = parts[0],
                ExchangeID = parts[1],
                InstrumentID = arg.Symbol
            };
            if (trader.ReqOrderAction(field, NextID()) != 0)
            {
                return new ResultInfo(-1, "KSFT:请求发送失败");
            }
            // Completed either by a cancel error reply or by an order report showing that
            // OrderSysID fully cancelled.
            var result = waitFor.WaitFor<object>("c" + field.OrderSysID, 5000, "CancelOrder");
            return new ResultInfo(result.ErrorNo, result.ErrorMsg);
        }

        public ResultInfo<List<string>> GetNoticeInfo() { return Unsupported<List<string>>(); }

        public ResultInfo<int> GetSettlementInfoConfirm() { return Unsupported<int>(); }

        public ResultInfo<string> GetSettlementInfo(GetSettlementInfoArg arg) { return Unsupported<string>(); }

        public ResultInfo SettlementInfoConfirm() { return Unsupported<object>(); }

        public ResultInfo<List<ContractMargin>> GetContractMargin(GetContractMarginArg arg) { return Unsupported<List<ContractMargin>>(); }

        public ResultInfo<List<ContractCommision>> GetContractCommision(GetContractCommisionArg arg) { return Unsupported<List<ContractCommision>>(); }

        public ResultInfo ModifyUserPassword(ModifyPasswordArg arg) { return Unsupported<object>(); }

        public ResultInfo ModifyFundAccountPassword(ModifyPasswordArg arg) { return Unsupported<object>(); }

        public ResultInfo<List<TransferSerial>> GetTransferSerial(GetTransferSerialArg arg) { return Unsupported<List<TransferSerial>>(); }

        public ResultInfo<List<ContractBank>> GetContractBanks() { return Unsupported<List<ContractBank>>(); }

        public ResultInfo ReqBankToBroker(BankBrokerTransferArg arg) { return Unsupported<object>(); }

        public ResultInfo ReqBrokerToBank(BankBrokerTransferArg arg) { return Unsupported<object>(); }

        public ResultInfo<double> GetBankBalance(GetBankBalanceArg arg) { return Unsupported<double>(); }

        public ResultInfo<CFMMCTradingAccount> GetCFMMCTradingAccountToken() { return Unsupported<CFMMCTradingAccount>(); }

        public ResultInfo<BrokerTradingParams> QryBrokerTradingParams() { return Unsupported<BrokerTradingParams>(); }

        public ResultInfo<InvestorInfo> GetInvestorInfo() { return Unsupported<InvestorInfo>(); }

        public ResultInfo<TradeLoginInfo> GetTradeLoginInfo()
        {
            // Fails with -1 until a successful login has set LoginInfo.
            return new ResultInfo<TradeLoginInfo>(LoginInfo == null ? -1 : 0, LoginInfo == null ? "未登录" : "OK", LoginInfo);
        }

        public void Stop()
        {
            // Only the flag is set: the native trader is not released, and its reports still reach
            // the events.
            isStopped = true;
        }

        /// <summary>
        /// Releases the native trader and drops it, so a later Connect builds a new one.
        /// </summary>
        public void Dispose()
        {
            isStopped = true;
            trader?.Release();
            trader = null;
        }
    }
}
