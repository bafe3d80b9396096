/*
 * Loads and caches contract reference data for futures, options, stock options, stocks and
 * arbitrage combinations, and answers lookups over it; it also fetches broker-company lists and
 * downloads their authorisation and certificate files. InitTradeContractInfos starts one
 * background task for each category whose DataInited stamp is missing or at least CONTRACTINTERVAL
 * old. Each task converts code-database CodeModel rows into ContractInfo and stores them in
 * _dicTypeContracts, then the method rebuilds ContractInfosFromQuotes from those lists under
 * LockObjDic. Inactive-contract and trade-contract data come from HTTP endpoints into static
 * dictionaries that IsInactive and GetFuturesContractExpiredate read, so those lookups only see
 * data after initialisation has run. Company loading runs GetCompanies and then ConvertCompany to
 * fill CompanyCollection.Companies, while LoadAuthFile and LoadCertFile keep downloaded files
 * inside the application folder.
 */
using Flight.API;
using Flight.Base;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Privotec.Util.PinYin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using Jalsavan.Sdk.FuturePro;

namespace Jalsavan.Sdk
{
    public static partial class QuerySupport
    {
        /// <summary>
        /// Categories of reference data, used as keys of DataInited and _dicTypeContracts. Because
        /// OptionsStock has the same underlying value as StockOptionContractInfos, both names
        /// address the same dictionary entry and the same refresh stamp.
        /// </summary>
        public enum InitDataType
        {
            FuturesVariety,  //商品期货品种
            OptionsVariety,      //期权品种
            ArbitrageVariety,      //套利品种
            FuturesContractInfos,   //商品期货合约
            OptionContractInfos,    //期权合约
            ArbitrageContractInfos, //套利合约
            StockOptionContractInfos,//个股期权合约
            StockContractInfos,     //股票合约
            TasContractInfos,       //智能套利合约
            Company,		//期货公司
            InactiveContractInfos,  //不活跃的合约
            TradeContractInfos,      //交易合约
            OptionsStock = StockOptionContractInfos, // Flight.Product's stock board

        }

        /// <summary>
        /// Backing list for CompanyInfos. LoadCompanyInfo clears it and then swaps in a new list,
        /// so a reference taken before a reload keeps pointing at the old, emptied list.
        /// </summary>
        static List<CompanyInfo> _companyInfos = new List<CompanyInfo>();
        public static List<CompanyInfo> CompanyInfos { get => _companyInfos; private set => _companyInfos = value; }


        /// <summary>
        /// Time each category was last loaded. InitTradeContractInfos compares it with
        /// CONTRACTINTERVAL, and a missing key means the category was never loaded. It is
        /// concurrent because the per-category tasks write their stamps in parallel.
        /// </summary>
        public static readonly ConcurrentDictionary<InitDataType, DateTime> DataInited = new ConcurrentDictionary<InitDataType, DateTime>();

        /// <summary>
        /// Maps Markets enum names, as strings, to exchanges. Only the Shanghai and Shenzhen fund
        /// and index markets are present, so GetExchangeByMarketCode yields SH or SZ for these four
        /// names and NONE for anything else.
        /// </summary>
        static readonly Dictionary<string, Exchange_F> MarketStockDic = new Dictionary<string, Exchange_F>
        {
            { Markets.ShanghaiFund.ToString(),Exchange_F.SH},
            { Markets.ShenzhenFund.ToString(),Exchange_F.SZ},
            { Markets.ShanghaiIndex.ToString(),Exchange_F.SH},
            { Markets.ShenzhenIndex.ToString(),Exchange_F.SZ},
        };

        /// <summary>将通用协议代码转换成Security</summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static Security ConvertSymbolToSecurity(string symbol)
        {
            // A null or empty symbol returns null before Code_F parsing is attempted.
            if (string.IsNullOrEmpty(symbol))
            {
                return null;
            }
            // The symbol must parse and must resolve to a CodeModel in the code database;
            // otherwise the result is null, so the market and code of any returned Security come
            // from that CodeModel.
            var code = new Code_F(symbol);
            if (code.IsBad || code.CodeModel == null)
            {
                return null;
            }

            // The market comes from CodeModel.MarketCode through GetMarketString. DisplayCode is
            // only the starting value of the code, which is replaced by CodeModel.Code.
            string market = GetMarketString(code);
            var securityCode = code.DisplayCode;
            if (code.CodeModel != null)
            {
                securityCode = code.CodeModel.Code;
            }
            else if (code.ProductClass == ProductClass.Combination)
            {
                if (!ArbitrageContractManager.Instance.TryGetQuoteCode(code.InstrumentId, out string quoteCode))
                {
                    LogHelper.Trade.LogError("DicArbitrageCode无对应行情订阅代码，key：" + code.DisplayCode);
                }
                else
                {
                    securityCode = quoteCode;
                }
            }
            var security = new Security(market, securityCode);
            // The constructed Security is validated once more, so callers receive null rather than
            // a bad Security.
            if (Security.IsNullOrBad(security))
            {
                return null;
            }
            return security;
        }

        /// <summary>
        /// 由code得到市场信息
        /// var security = new Security(code.MarketCode,code.CodeModel.Code);
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetMarketString(Code_F code)
        {
            // When the code has no CodeModel this returns null, not an empty string, unlike
            // GetJALSAVANMarket, which returns string.Empty in that case.
            string marketCode = null;
            if (code.CodeModel != null)
            {
                return code.CodeModel.MarketCode;
            }
          
            return marketCode;
        }

        /// <summary>
        /// 初始化期权获取期权分组列表
        /// </summary>
        public static async Task<bool> InitTradeContractInfos(bool isSupportOption = true, bool isSupportArbitrage = true, bool isSupportStockOption = true)
        {
            // The whole body runs inside Task.Run, so the awaiting caller's thread does none of
            // the work. The result is true when every started task finishes and the merged list
            // has been rebuilt. It is false when any exception reaches the catch, which logs it to
            // APM.
            return await Task.Run(async () =>
            {
                try
                {
                    Task taskInstrumentInfos = null;
                    Task taskOptionContractInfos = null;
                    Task taskArbitrageContractInfos = null;
                    Task taskStockOptionContractInfos = null;
                    Task taskStockContractInfos = null;
                    Task taskInactiveContractInfos = null;
                    Task taskTradeContractInfos = null;
                    DateTime dt;
                    // A category reloads when it has no stamp or its stamp is at least 30 minutes
                    // old. For example, a stamp 29 minutes old skips the reload, and one 30
                    // minutes old triggers it.
                    if (!DataInited.TryGetValue(InitDataType.FuturesContractInfos, out dt) || DateTime.Now - dt >= CONTRACTINTERVAL)
                    {
                        LogHelper.Trade.LogInfo("InitTradeContractInfo begin");
                        taskInstrumentInfos = Task.Run(() =>
                        {
                            // The load reads the local code database synchronously. A failed or
                            // empty result is only logged, and the code continues to store
                            // whatever Data holds.
                            ResultInfo<List<ContractInfo>> contractInfos = GetFuturesContractInfos();
                            if (contractInfos.IsError || contractInfos.Data == null || contractInfos.Data.Count == 0)
                            {
                                LogHelper.Trade.LogError($"GetFuturesContractInfos Error：{contractInfos.ErrorMsg}...");
                            }

                            // Futures are stamped before the list is stored, whereas the other
                            // branches store first. In every branch the stamp is written even
                            // after a failed load, so a failure is not retried until the interval
                            // passes.
                            DataInited[InitDataType.FuturesContractInfos] = DateTime.Now;
                            UpdateContractsDic(InitDataType.FuturesContractInfos, contractInfos.Data);
                            LogHelper.Trade.LogInfo($"Get Futures ContractInfos Count：{(contractInfos.Data == null ? 0 : contractInfos.Data.Count)}...");
                        });
                    }

                    // The support flag is checked after the age test. When the flag is false no
                    // task starts, and any option list stored earlier stays in _dicTypeContracts.
                    if ((!DataInited.TryGetValue(InitDataType.OptionContractInfos, out dt) || DateTime.Now - dt >= CONTRACTINTERVAL) && isSupportOption)
                    {
                        taskOptionContractInfos = Task.Run(() =>
                        {
                            ResultInfo<List<ContractInfo>> contractInfos = GetOptionContractInfos();
                            if (contractInfos.IsError || contractInfos.Data == null || contractInfos.Data.Count == 0)
                            {
                                LogHelper.Trade.LogError($"GetOptionContractInfos Error：{contractInfos.ErrorMsg}...");
                            }

                            UpdateContractsDic(InitDataType.OptionContractInfos, contractInfos.Data);
                            DataInited[InitDataType.OptionContractInfos] = DateTime.Now;
                            LogHelper.Trade.LogInfo($"Get Option ContractInfos Count：{(contractInfos.Data == null ? 0 : contractInfos.Data.Count)}...");
                        });
                    }

                    // Stock-option contracts use the same reload rule, gated by
                    // isSupportStockOption.
                    if ((!DataInited.TryGetValue(InitDataType.StockOptionContractInfos, out dt) || DateTime.Now - dt >= CONTRACTINTERVAL) && isSupportStockOption)
                    {
                        taskStockOptionContractInfos = Task.Run(() =>
                        {
                            ResultInfo<List<ContractInfo>> contractInfos = GetStockOptionContractInfos();
                            if (contractInfos.IsError || contractInfos.Data == null || contractInfos.Data.Count == 0)
                            {
                                LogHelper.Trade.LogError($"GetStockOptionContractInfos Error：{contractInfos.ErrorMsg}...");
                            }

                            UpdateContractsDic(InitDataType.StockOptionContractInfos, contractInfos.Data);
                            DataInited[InitDataType.StockOptionContractInfos] = DateTime.Now;

                            LogHelper.Trade.LogInfo($"Get StockOptionContractInfos Count：{(contractInfos.Data == null ? 0 : contractInfos.Data.Count)}...");
                        });
                    }

                    // Plain stock contracts are also gated by isSupportStockOption; there is no
                    // separate flag for them.
                    if ((!DataInited.TryGetValue(InitDataType.StockContractInfos, out dt) || DateTime.Now - dt >= CONTRACTINTERVAL) && isSupportStockOption)
                    {
                        taskStockContractInfos = Task.Run(() =>
                        {
                            ResultInfo<List<ContractInfo>> contractInfos = GetStockContractInfos();
                            if (contractInfos.IsError || contractInfos.Data == null || contractInfos.Data.Count == 0)
                            {
                                LogHelper.Trade.LogError($"GetStockOptionContractInfos Error：{contractInfos.ErrorMsg}...");
                            }

                            UpdateContractsDic(InitDataType.StockContractInfos, contractInfos.Data);
                            DataInited[InitDataType.StockContractInfos] = DateTime.Now;

                            LogHelper.Trade.LogInfo($"Get StockOptionContractInfos Count：{(contractInfos.Data == null ? 0 : contractInfos.Data.Count)}...");
                        });
                    }

                    if ((!DataInited.TryGetValue(InitDataType.ArbitrageContractInfos, out dt) || DateTime.Now - dt >= CONTRACTINTERVAL) && isSupportArbitrage)
                    {

                        // The arbitrage task is async because it awaits InitArbitrageCodeDic after
                        // storing the contracts. It logs no count on success.
                        taskArbitrageContractInfos = Task.Run(async () =>
                        {
                            ResultInfo<List<ContractInfo>> contractInfos = GetArbitrageContractInfos();

                            if (contractInfos.IsError || contractInfos.Data == null || contractInfos.Data.Count == 0)
                            {
                                LogHelper.Trade.LogError($"GetArbitrageContractInfos Error：{contractInfos.ErrorMsg}...");
                            }
                            UpdateContractsDic(InitDataType.ArbitrageContractInfos, contractInfos.Data);
                            await ArbitrageContractManager.Instance.InitArbitrageCodeDic();
                            // The stamp is written only after InitArbitrageCodeDic completes. If
                            // that call throws, no stamp is written and the next
                            // InitTradeContractInfos call retries the arbitrage load.
                            DataInited[InitDataType.ArbitrageContractInfos] = DateTime.Now;
                        });
                    }

                    // Inactive contracts go into _dicQryInactiveInfos, not _dicTypeContracts. They
                    // are stamped only when ErrorNo is 0, so a failed fetch is retried on the next
                    // call instead of waiting for the interval.
                    if (!DataInited.TryGetValue(InitDataType.InactiveContractInfos, out dt) || DateTime.Now - dt >= CONTRACTINTERVAL)
                    {
                        taskInactiveContractInfos = Task.Run(async () =>
                        {
                            ResultInfo<Dictionary<string, bool>> contractInfos = await GetInactiveContractInfosAsync();
                            if (contractInfos.ErrorNo == 0)
                            {
                                DataInited[InitDataType.InactiveContractInfos] = DateTime.Now;
                            }
                        });
                    }

                    // Trade contracts fill _dicFuturesContractInfos and, like inactive contracts,
                    // are stamped only on ErrorNo 0.
                    if (!DataInited.TryGetValue(InitDataType.TradeContractInfos, out dt) || DateTime.Now - dt >= CONTRACTINTERVAL)
                    {
                        taskTradeContractInfos = Task.Run(async () =>
                        {
                            ResultInfo<Dictionary<string, FutureTradeContract>> contractInfos = await GetTradeContractInfosAsync();
                            if (contractInfos.ErrorNo == 0)
                            {
                                DataInited[InitDataType.TradeContractInfos] = DateTime.Now;
                            }
                        });
                    }

                    // All tasks are already running concurrently, and these awaits only collect
                    // them. The first faulted task awaited rethrows into the catch below, and any
                    // tasks after it in this sequence are not awaited.
                    if (taskInstrumentInfos != null)
                    {
                        await taskInstrumentInfos;
                    }

                    if (taskOptionContractInfos != null)
                    {
                        await taskOptionContractInfos;
                    }
                    if (taskArbitrageContractInfos != null)
                    {
                        await taskArbitrageContractInfos;
                    }
                    if (taskInactiveContractInfos != null)
                    {
                        await taskInactiveContractInfos;
                    }
                    if (taskTradeContractInfos != null)
                    {
                        await taskTradeContractInfos;
                    }
                    if (taskStockOptionContractInfos != null)
                    {
                        await taskStockOptionContractInfos;
                    }
                    if (taskStockContractInfos != null)
                    {
                        await taskStockContractInfos;
                    }

                    // The merged list is cleared and refilled from every stored category list,
                    // including categories skipped this call because they were still fresh.
                    // Inactive and trade data are not part of it. Holding LockObjDic keeps
                    // UpdateContractsDic and GetContracts from running during the rebuild.
                    lock (LockObjDic)
                    {
                        ContractInfosFromQuotes.Clear();
                        foreach (List<ContractInfo> contractInfo in _dicTypeContracts.Values)
                        {
                            ContractInfosFromQuotes.AddRange(contractInfo);
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    APMLogger.AddTradeExceptionAndLocal(e, "QuerySupport.InitTradeContractInfos", e.ToString() ?? "");
                    return false;
                }
                finally
                {
                    LogHelper.Trade.LogInfo("InitTradeContractInfo end");
                }
            });
        }

        /// <summary>
        /// Minimum age, 30 minutes, before a loaded category is fetched again.
        /// </summary>
        static TimeSpan CONTRACTINTERVAL = new TimeSpan(0, 30, 0);
        /// <summary>
        /// Flattened list of all categories in _dicTypeContracts. It is rebuilt in place, as the
        /// same instance, under LockObjDic by InitTradeContractInfos.
        /// </summary>
        public static List<ContractInfo> ContractInfosFromQuotes = new List<ContractInfo>();
        /// <summary>
        /// Guards _dicTypeContracts and the rebuild of ContractInfosFromQuotes. It is public, so
        /// code outside this class can hold it while reading the merged list.
        /// </summary>
        public static object LockObjDic = new object();
        /// <summary>
        /// One contract list per category. Each load replaces its category's list as a whole.
        /// </summary>
        static Dictionary<InitDataType, List<ContractInfo>> _dicTypeContracts = new Dictionary<InitDataType, List<ContractInfo>>();
        /// <summary>
        /// The indexer throws KeyNotFoundException for a category that InitTradeContractInfos has
        /// never stored, so callers must ask only for categories that have been loaded.
        /// </summary>
        public static List<ContractInfo> GetContracts(InitDataType dateType)
        {
            lock (LockObjDic)
            {
                return _dicTypeContracts[dateType];
            }
        }
        /// <summary>
        /// Replaces the list reference for the category rather than merging it, so contracts
        /// missing from the new load disappear from that category.
        /// </summary>
        static void UpdateContractsDic(InitDataType dateType, List<ContractInfo> contractInfos)
        {
            lock (LockObjDic)
            {
                _dicTypeContracts[dateType] = contractInfos;
            }
        }

        /// <summary>查询期货所有合约，返回Flight.Base数据</summary>
        static ResultInfo<List<ContractInfo>> GetFuturesContractInfos()
        {
            try
            {
                // Reads every Futures code model and converts each one, dropping those the
                // converter rejects (null), such as contracts whose variety is unknown. Any
                // exception yields an error result with code -1 after APM logging.
                List<CodeModel> codes = AppService.GetService<ICodeDBAccessorService>().GetCodeModelsByProductClass(ProductClass.Futures);
                List<ContractInfo> contractInfos = new List<ContractInfo>();
                codes.ForEach(f =>
                {
                    ContractInfo contractInfo = ConvertCodelModelToContractInfo(f);
                    if (contractInfo != null)
                    {
                        contractInfos.Add(contractInfo);
                    }
                });

                return new ResultInfo<List<ContractInfo>>(0, "ok", contractInfos);
            }
            catch (Exception exception)
            {
                APMLogger.AddTradeExceptionAndLocal(exception, "QuerySupport.GetFuturesContractInfos", exception.ToString() ?? "");
                return new ResultInfo<List<ContractInfo>>(-1, "GetFuturesContractInfos has exception");
            }
        }

        static ResultInfo<List<ContractInfo>> GetOptionContractInfos()
        {
            try
            {
                // Same pattern as the futures load, passing ProductClass.Options so converted
                // contracts carry that class.
                List<CodeModel> codes = AppService.GetService<ICodeDBAccessorService>().GetCodeModelsByProductClass(ProductClass.Options);
                List<ContractInfo> contractInfos = new List<ContractInfo>();
                codes.ForEach(f =>
                {
                    ContractInfo contractInfo = ConvertCodelModelToContractInfo(f, ProductClass.Options);
                    if (contractInfo != null)
                    {
                        contractInfos.Add(contractInfo);
                    }
                });
                return new ResultInfo<List<ContractInfo>>(0, "ok", contractInfos);
            }
            catch (Exception exception)
            {
                APMLogger.AddTradeExceptionAndLocal(exception, "QuerySupport.GetOptionContractInfos", exception.ToString() ?? "");
                return new ResultInfo<List<ContractInfo>>(-1, "GetOptionContractInfos has exception");
            }
        }

        // 个股期权合约
        static ResultInfo<List<ContractInfo>> GetStockOptionContractInfos()
        {
            try
            {
                // Same pattern with ProductClass.StockOption, which switches the lot calculation
                // in the converter to the per-contract trade amount.
                List<CodeModel> codes = AppService.GetService<ICodeDBAccessorService>().GetCodeModelsByProductClass(ProductClass.StockOption);
                List<ContractInfo> contractInfos = new List<ContractInfo>();
                codes.ForEach(f =>
                {
                    ContractInfo contractInfo = ConvertCodelModelToContractInfo(f, ProductClass.StockOption);
                    if (contractInfo != null)
                    {
                        contractInfos.Add(contractInfo);
                    }
                });
                return new ResultInfo<List<ContractInfo>>(0, "ok", contractInfos);
            }
            catch (Exception exception)
            {
                APMLogger.AddTradeExceptionAndLocal(exception, "QuerySupport.GetStockOptionContractInfos", exception.ToString() ?? "");
                return new ResultInfo<List<ContractInfo>>(-1, "GetStockOptionContractInfos has exception");
            }
        }

        /// <summary>股票合约</summary>
        static ResultInfo<List<ContractInfo>> GetStockContractInfos()
        {
            try
            {
                // Same pattern with ProductClass.Stock. Stocks skip the variety lookup in the
                // converter, so none of them are dropped for an unknown variety.
                List<CodeModel> codes = AppService.GetService<ICodeDBAccessorService>().GetCodeModelsByProductClass(ProductClass.Stock);
                List<ContractInfo> contractInfos = new List<ContractInfo>();
                codes.ForEach(f =>
                {
                    ContractInfo contractInfo = ConvertCodelModelToContractInfo(f, ProductClass.Stock);
                    if (contractInfo != null)
                    {
                        contractInfos.Add(contractInfo);
                    }
                });
                return new ResultInfo<List<ContractInfo>>(0, "ok", contractInfos);
            }
            catch (Exception exception)
            {
                APMLogger.AddTradeExceptionAndLocal(exception, "QuerySupport.GetStockContractInfos", exception.ToString() ?? "");
                return new ResultInfo<List<ContractInfo>>(-1, "GetStockContractInfos has exception");
            }
        }

        static ResultInfo<List<ContractInfo>> GetArbitrageContractInfos()
        {
            try
            {
                // Same pattern for combination (arbitrage) code models.
                List<CodeModel> codes = AppService.GetService<ICodeDBAccessorService>().GetCodeModelsByProductClass(ProductClass.Combination);
                List<ContractInfo> contractInfos = new List<ContractInfo>();
                codes.ForEach(f =>
                {
                    ContractInfo contractInfo = ConvertCodelModelToContractInfo(f, ProductClass.Combination);
                    if (contractInfo != null)
                    {
                        contractInfos.Add(contractInfo);
                    }
                });
                return new ResultInfo<List<ContractInfo>>(0, "ok", contractInfos);
            }
            catch (Exception exception)
            {
                APMLogger.AddTradeExceptionAndLocal(exception, "QuerySupport.GetArbitrageContractInfos", exception.ToString() ?? "");
                return new ResultInfo<List<ContractInfo>>(-1, "GetArbitrageContractInfos has exception");
            }
        }

        /// <summary>v4.8.0 CodeModel改为Flight.Base.ContractInfo</summary>
        /// <param name="codeModel"></param>
        /// <param name="productClass"></param>
        /// <returns></returns>
        public static ContractInfo ConvertCodelModelToContractInfo(CodeModel codeModel, ProductClass productClass = ProductClass.Futures)
        {
            try
            {
                // The identifying fields are copied straight from the code model; the pricing
                // fields below depend on the product class.
                ContractInfo contractInfo = new ContractInfo();
                contractInfo.Symbol = codeModel.TradeCode;
                contractInfo.ProductClass = productClass;
                contractInfo.ContractName = codeModel.Name;
                contractInfo.Code = codeModel.Code;
                contractInfo.MarketCode = codeModel.MarketCode;
                contractInfo.DisplayCode = codeModel.DisplayCode;
                contractInfo.VarietyCode = codeModel.VarietyCode;
                // Stock contracts skip the variety lookup, so their PricStep, Lots and Exchange
                // stay unset.
                if (productClass != ProductClass.Stock)
                {
                    // Every non-stock contract needs its variety in VarietyManager.VarietyInfos;
                    // when the variety is missing the method returns null and the callers leave
                    // the contract out.
                    if (VarietyManager.VarietyInfos.TryGetValue(codeModel.VarietyCode, out VarietyInfo matched) && productClass != ProductClass.Stock)
                    {
                        if (productClass == ProductClass.StockOption)
                        {
                            contractInfo.PricStep = matched.PriceStep;
                            // For stock options, lots are the contract's own trade amount times
                            // the variety bid unit. For example, a trade amount of 10000 with a
                            // bid unit of 1 gives 10000.
                            contractInfo.Lots = codeModel.TradeAmount * matched.BidUnit;
                            contractInfo.Exchange = matched.Market;
                        }
                        else
                        {
                            contractInfo.PricStep = matched.PriceStep;
                            // Other classes use the variety's trade unit times the bid unit. For
                            // example, a trade unit of 10 with a bid unit of 1 gives 10.
                            contractInfo.Lots = matched.TradeUnit * matched.BidUnit;
                            contractInfo.Exchange = matched.Market;
                        }

                    }
                    else
                    {
                        return null;
                    }

                }
               
                return contractInfo;
            }
            catch (Exception exception)
            {
                // Failures are logged and turned into null, which the callers treat like an
                // unknown variety.
                APMLogger.AddTradeExceptionAndLocal(exception, "QuerySupport.ConvertSecurityToContractInfo", exception.ToString() ?? "");
                return null;
            }
        }

        /// <summary>
        /// Trade-contract data keyed by contract code. CZCE entries use the Code_F InstrumentId
        /// form, so lookups for those contracts must use the same form.
        /// </summary>
        static readonly Dictionary<string, FutureTradeContract> _dicFuturesContractInfos = new Dictionary<string, FutureTradeContract>();
        static async Task<ResultInfo<Dictionary<string, FutureTradeContract>>> GetTradeContractInfosAsync()
        {
            // The shared dictionary is emptied before the request, so lookups miss while the fetch
            // runs and stay empty after a failed fetch. The dictionary returned in the result is
            // this same instance.
            _dicFuturesContractInfos.Clear();
            // The request sits outside the try. An exception from it propagates to the awaiting
            // task in InitTradeContractInfos, whose outer catch makes that method return false.
            string result = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.GET_TRADE_CONTRACT), "application/x-www-form-urlencoded", 4000);
            try
            {
                if (!string.IsNullOrEmpty(result))
                {
                    WebResult<FutureTradeContract> contract = JsonHelper.DeserializeObjectByString<WebResult<FutureTradeContract>>(result);
                    // Only a response with code "0" and non-null data fills the dictionary. An
                    // empty body or any other code still yields an ok result with an empty
                    // dictionary.
                    if (contract.code == "0" && contract.data != null)
                    {
                        contract.data.ForEach(o =>
                        {
                            // CZCE contract codes are rewritten to the Code_F InstrumentId form.
                            // The return inside the lambda skips only an element whose code does
                            // not parse.
                            if (o.MarketCode == "CZCE")
                            {
                                var codetr = new Code_F(o.ContractCode);
                                if (codetr.IsBad)
                                {
                                    return;
                                }
                                o.ContractCode = codetr.InstrumentId;
                            }
                            // Assigning by key means a later entry with the same contract code
                            // overwrites an earlier one.
                            _dicFuturesContractInfos[o.ContractCode] = o;
                        });
                    }
                }
            }
            catch (Exception)
            {
                return new ResultInfo<Dictionary<string, FutureTradeContract>>(-1, "获取交易合约数据失败");
            }


            return new ResultInfo<Dictionary<string, FutureTradeContract>>(0, "ok", _dicFuturesContractInfos);
        }

        /// <summary>
        /// Inactive flags keyed by contract code. The feed stores only true, and IsInactive adds
        /// false entries for codes it has checked that the feed did not list.
        /// </summary>
        static readonly Dictionary<string, bool> _dicQryInactiveInfos = new Dictionary<string, bool>();
        static async Task<ResultInfo<Dictionary<string, bool>>> GetInactiveContractInfosAsync()
        {
            // Cleared before the request, as with the trade contracts, so IsInactive answers false
            // for everything until the fetch has filled it again.
            _dicQryInactiveInfos.Clear();
            string result = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.GET_NON_LIVE_CONTRACT), "application/x-www-form-urlencoded", 4000);
            try
            {
                if (!string.IsNullOrEmpty(result))
                {
                    InactiveContractInfoRsp rsp = JsonHelper.DeserializeObjectByString<InactiveContractInfoRsp>(result);
                    // Every contract listed in the response is marked inactive. A null data array
                    // throws inside the try and yields the -1 result.
                    foreach (InactiveContractInfo o in rsp.data)
                    {
                        _dicQryInactiveInfos[o.contract_code] = true;
                    }
                }
            }
            catch (Exception)
            {
                return new ResultInfo<Dictionary<string, bool>>(-1, "获取不活跃合约失败");
            }

            return new ResultInfo<Dictionary<string, bool>>(0, "ok", _dicQryInactiveInfos);
        }
        /// <summary>
        /// Looks the symbol up in the code database, then checks the inactive map by Code and then
        /// by DisplayCode. A symbol unknown to the database is reported active.
        /// </summary>
        public static bool IsInactive(string symbol)
        {
            var codeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(symbol);
            if (codeModel == null)
            {
                return false;
            }

            if (_dicQryInactiveInfos.ContainsKey(codeModel.Code))
            {
                return _dicQryInactiveInfos[codeModel.Code];
            }
            if (_dicQryInactiveInfos.ContainsKey(codeModel.DisplayCode))
            {
                return _dicQryInactiveInfos[codeModel.DisplayCode];
            }
            // A miss is cached as false under Code, so the next call for the same symbol is
            // answered by the first lookup.
            _dicQryInactiveInfos.Add(codeModel.Code, false);
            return false;
        }
        /// <summary>
        /// Exact key match on the trade-contract dictionary. It returns null before
        /// GetTradeContractInfosAsync has filled the dictionary or while it is being refreshed.
        /// </summary>
        public static FutureTradeContract GetFuturesContractExpiredate(string symbol)
        {
            if (_dicFuturesContractInfos.ContainsKey(symbol))
            {
                return _dicFuturesContractInfos[symbol];
            }
            return null;
        }

        /// <summary>
        /// Expiry dates keyed by Code_F InstrumentId. Entries accumulate across calls and are only
        /// overwritten, never removed, by this class.
        /// </summary>
        static readonly Dictionary<string, DateTime> _dicOptionExpireDay = new Dictionary<string, DateTime>();
        /// <summary>
        /// The two realtime fields requested: the expire day, with the exercise day as a fallback.
        /// </summary>
        static readonly List<QuoteField> _expireDayField = new List<QuoteField> { QuoteFields.option_expire_day, QuoteFields.option_exercise_day };
        public static async Task<Dictionary<string, DateTime>> GetOptionExpireDay(List<Code_F> symbols)
        {
            // A null or empty input makes no request and returns the cache as it is.
            if (symbols == null || symbols.Count == 0)
            {
                return _dicOptionExpireDay;
            }

            Dictionary<Security, Code_F> dicSecurityCode = new Dictionary<Security, Code_F>();
            List<Security> securities = new List<Security>();
            // Each symbol is converted through its InstrumentId, and only valid option-market
            // securities are kept. dicSecurityCode keeps the first Code_F for each security, while
            // the securities list keeps duplicates.
            symbols?.ForEach(o =>
            {
                var security = ConvertSymbolToSecurity(o.InstrumentId);
                if (!Security.IsNullOrBad(security) && security.Market.IsOption())
                {
                    securities.Add(security);
                    if (!dicSecurityCode.ContainsKey(security))
                    {
                        dicSecurityCode.Add(security, o);
                    }
                }
            });

            // All securities go out in one realtime request, and RealtimeReplyData indexes the
            // answers by security.
            IEnumerable<DataResponseV2> datas = await DataCenterWrap.RequestRealtimeV2(securities, _expireDayField);
            var result = new RealtimeReplyData(datas, securities, _expireDayField);
            datas.Reset();
            foreach (Security security in securities)
            {
                if (result.data.ContainsKey(security))
                {
                    var soures = result.data[security];
                    // A security is updated only when its reply carries both fields.
                    if (soures.Keys.Contains(QuoteFields.option_expire_day) && soures.Keys.Contains(QuoteFields.option_exercise_day))
                    {
                       

                        // The expire day is used when its string form is non-empty; otherwise the
                        // exercise day is used. The value is parsed as yyyyMMdd, and a failed
                        // parse leaves dayValue at DateTime.MinValue, which is still stored.
                        DateTime.TryParseExact(!string.IsNullOrEmpty(soures[QuoteFields.option_expire_day]?.ToString()) ? soures[QuoteFields.option_expire_day].ValueAsString() : soures[QuoteFields.option_exercise_day].ValueAsString(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime dayValue);
                        // Inserts or overwrites under the InstrumentId of the Code_F mapped to
                        // this security, so when two symbols resolve to the same security only the
                        // first one's id receives an entry.
                        if (_dicOptionExpireDay.Keys.Contains(dicSecurityCode[security].InstrumentId))
                        {
                            _dicOptionExpireDay[dicSecurityCode[security].InstrumentId] = dayValue;
                        }
                        else
                        {
                            _dicOptionExpireDay.Add(dicSecurityCode[security].InstrumentId, dayValue);
                        }

                    }
                }
            }
            return _dicOptionExpireDay;
        }
        /// <summary>
        /// Returns DateTime.MinValue for a symbol with no cached entry, which is the same value
        /// stored when parsing fails, so callers cannot tell the two cases apart.
        /// </summary>
        public static DateTime GetOptionExpireDayBySymbol(string symbol)
        {
            if (_dicOptionExpireDay.TryGetValue(symbol, out DateTime dayValue))
            {
                return dayValue;
            }
            return DateTime.MinValue;
        }

        /// <summary>将Security转换成Flight.Base.ContractInfo</summary>
        /// <param name="security"></param>
        /// <param name="productClass"></param>
        /// <returns></returns>
        public static ContractInfo ConvertSecurityToContractInfo(Security security, ProductClass productClass = ProductClass.Futures)
        {
            try
            {
                // Bad securities, and securities that SecurityHelper filters out, convert to null.
                if (Security.IsNullOrBad(security))
                {
                    return null;
                }
                if (SecurityHelper.IsNeedFilterSecurity(security))
                {
                    return null;
                }

                ContractInfo contractInfo = new ContractInfo();
                var symbol = security.Code.ToString();
                contractInfo.Symbol = symbol;
                contractInfo.ProductClass = productClass;
                var varietyCode = string.Empty;
                // The variety code is taken from the code-database row for the security's code.
                CodeModel codeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(symbol);
                if (codeModel != null)
                {
                    varietyCode = codeModel.VarietyCode;
                }
                // Only securities whose variety is in VarietyManager.VarietyInfos produce a
                // ContractInfo; all others return null.
                if (VarietyManager.VarietyInfos.TryGetValue(varietyCode, out VarietyInfo matched))
                {
                    // The Chinese contract name is set only when the symbol parses as a Code_F;
                    // otherwise ContractName stays unset.
                    var code_F = new Code_F(contractInfo.Symbol);
                    if (!code_F.IsBad)
                    {
                        contractInfo.ContractName = code_F.GetChineseName();
                    }
                    contractInfo.PricStep = matched.PriceStep;
                    // Lots come from VarietyManager.GetTradeCoefficient here, not from the trade
                    // unit times bid unit product used by ConvertCodelModelToContractInfo.
                    contractInfo.Lots = VarietyManager.GetTradeCoefficient(code_F);
                    contractInfo.Exchange = matched.Market;
                    // This call must follow the assignment of Exchange, because the CZCE rewrite
                    // is chosen from that field.
                    ProcessCZCEContractInfoToThreeNumber(contractInfo);
                }
                else
                {
                    return null;
                }
                return contractInfo;
            }
            catch (Exception exception) 
            {
                APMLogger.AddTradeExceptionAndLocal(exception, "QuerySupport.ConvertSecurityToContractInfo", exception.ToString() ?? "");
                return null;
            }
        }

        /// <summary>
        /// Collects characters up to the first digit. For example, "ab12" gives "ab", a symbol with
        /// no digit is returned whole, and one starting with a digit gives an empty string.
        /// </summary>
        public static string GetTypeByOptionSymbol(string optionSymbol)
        {
            string typeString = string.Empty;
            foreach (char c in optionSymbol)
            {
                if (c >= '0' && c <= '9')
                {
                    break;
                }
                typeString += c;
            }
            return typeString;
        }

        /// <summary>将郑商所的合约代码转换成3位数字</summary>
        /// <param name="contractInfo"></param>
        private static void ProcessCZCEContractInfoToThreeNumber(ContractInfo contractInfo)
        {
            // Null input is ignored. Only CZCE contracts are touched, and a symbol that fails
            // Code_F parsing is left unchanged.
            if (contractInfo is null)
            {
                return;
            }
            if (contractInfo.Exchange == Exchange_F.CZCE)
            {
                var codetr = new Code_F(contractInfo.Symbol);
                if (codetr.IsBad)
                {
                    return;
                }
                // The symbol is replaced with the Code_F InstrumentId form, matching the keys used
                // for CZCE in _dicFuturesContractInfos.
                contractInfo.Symbol = codetr.InstrumentId;
            }
        }


        #region 期货公司(查询)

        public static async Task<List<CompanyInfo>> LoadCompanyInfo()
        {
            try
            {
                // The list is cleared before the request, so an empty response or a thrown
                // exception returns the emptied list.
                CompanyInfos.Clear();
                var strResult = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.COMPANY_LIST), "application/x-www-form-urlencoded", 4000);
                if (!string.IsNullOrEmpty(strResult))
                {
                    // The deserialised data list replaces the backing list as a new instance
                    // rather than refilling the cleared one.
                    CompanyInfos = JsonParser.Instanse.DeserializeToStr<WebResult<CompanyInfo>>(strResult).data;
                }
                return CompanyInfos;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError("LoadCompanyInfo: " + ex.ToString());
                return CompanyInfos;
            }
        }

        #endregion



        /// <summary>根据合约获取交易所</summary>
        /// <param name="stockCode">600570，601318</param>
        /// <returns></returns>
        public static Exchange_F GetStockIndexExchange(string stockCode)
        {
            // Finds the first option kind whose link_code equals the stock code; when none matches
            // the result is NONE.
            var optionKind = OptionKindClass.Getinstance().OptionKinds.Find(x => x.link_code == stockCode);
            if (optionKind == null)
            {
                return Exchange_F.NONE;
            }
            // The market code maps through MarketStockDic, so only the fund and index market names
            // resolve to SH or SZ, and all others give NONE.
            return GetExchangeByMarketCode(optionKind.market_code);
        }

        public static Code_F GetCFFEXOptionTarget(string varietyCode)
        {
            // The variety code is matched against link_name, and Code_F.BadValue is returned when
            // nothing matches.
            var optionKind = OptionKindClass.Getinstance().OptionKinds.Find(x => x.link_name == varietyCode);
            if (optionKind == null)
            {
                return Code_F.BadValue;
            }
            var exchange = GetExchangeByMarketCode(optionKind.market_code);
            // The target is built from link_code with the mapped exchange, which is NONE when the
            // market name is not in MarketStockDic.
            return new Code_F(optionKind.link_code, exchange);
        }


        public static Exchange_F GetExchangeByMarketCode(string marketName)
        {
            var result = Exchange_F.NONE;
            // The market name must match a Markets enum name exactly; anything else gives
            // Exchange_F.NONE.
            foreach (var item in MarketStockDic)
            {
                if (item.Key == marketName)
                {
                    return MarketStockDic[item.Key];
                }

            }
            return result;
        }

        /// <summary>
        /// A null account does nothing. Only a non-empty notice string is sent to the API
        /// controller as a BrokerAccountArchNotice message.
        /// </summary>
        public static async Task HandleCompanyNotice(BrokerAccount account, string userAccount)
        {
            if (account == null)
            {
                return;
            }
            var noticeInfo = await FuturesCompanyNotifyManager.GetNoticeStr(account, userAccount);
            if (!string.IsNullOrEmpty(noticeInfo))
            {
                ApiController.Instance.SendAsync(MsgType.BrokerAccountArchNotice, noticeInfo);
            }
        }

        #region 台式V2

        // 初始化个股期权时调用
        public static async Task InitCompany()
        {
            // Fetches the server company list and converts it. The exception ConvertCompany throws
            // for an empty list propagates to this method's caller.
            ConvertCompany(await GetCompanies());
        }

        private static void ConvertCompany(List<ServerCompany> serverCompanies)
        {
            // The collection is reset before validation, so an empty or null server list leaves it
            // empty and then throws.
            CompanyCollection.Companies = new List<ICompany>();
            if (serverCompanies == null || !serverCompanies.Any())
            {
                // This throw sits before the try, so the catch at the end of ConvertCompany does
                // not handle it.
                throw new Exception("期货公司不能为空");
            }
            try
            {
                foreach (var serverCompany in serverCompanies)
                {
                    // Hidden companies are skipped, and for a repeated company_id the first
                    // visible occurrence wins.
                    if (!serverCompany.IsShow() || CompanyCollection.Companies.Any(f => f.CompanyID.Equals(serverCompany.company_id)))
                    {
                        continue;
                    }
                    // Category is the uppercased pinyin initial of the first character of the
                    // company name. An empty name throws from First(), and the catch below then
                    // stops the remaining companies from loading.
                    var pym = PinYinClass.GetFirstSpell(serverCompany.company_name.First().ToString());
                    var fourCompany = new Company()
                    {
                        CompanyName = serverCompany.company_name,
                        CompanyID = serverCompany.company_id,
                        Category = pym.ToUpper(),
                    };
                    fourCompany.CounterList = new List<Counter>();
                    if (serverCompany.counter_list != null && serverCompany.counter_list.Any())
                    {
                        // Counters are ordered by sort_id, then counter_id, and the ordered list
                        // is written back onto the server object before it is converted.
                        serverCompany.counter_list = serverCompany.counter_list.OrderBy(r => r.sort_id).ThenBy(r => r.counter_id).ToList();
                        foreach (var item in serverCompany.counter_list)
                        {
                            // Hidden counters are left out of the company's CounterList.
                            if (!item.IsShow())
                            {
                                continue;
                            }
                            var counterId = item.counter_id;
                            var counter = new Counter()
                            {
                                CounterID = counterId,
                                CounterName = item.counter_name,
                                BrokerID = item.broker_id,
                                AuthFile = item.file_name_with_extension,
                                EntrustWay = item.entrust_way,
                                Extension = JsonParser.Instanse.DeserializeToStr<CounterEx>(item.extension),
                                OutCounterID = item.wt_id,
                                OutCompanyID = serverCompany.qs_id,
                                CertFile = item.cert_file_key,
                            };
                            // The counter's auth code goes into AuthSecretStore, keyed by company
                            // id, counter id and app id, instead of being kept on the Counter
                            // object.
                            AuthSecretStore.Set(serverCompany.company_id, counterId, serverCompany.app_id, item.auth_code);
                            // counter_type is parsed into the CounterType enum; a value that does
                            // not parse leaves the counter's default type.
                            if (Enum.TryParse<CounterType>(item.counter_type, out CounterType countetType))
                            {
                                counter.CounterType = countetType;
                            }
                            // Gateways are sorted the same way, by sort_id then gateway_id. A
                            // counter with no gateway list keeps ApiInfos unassigned rather than
                            // getting an empty list.
                            if (item.gateway_list != null)
                            {
                                item.gateway_list = item.gateway_list.OrderBy(r => r.sort_id).ThenBy(r => r.gateway_id).ToList();
                                counter.ApiInfos = new List<ApiInfo>();
                                foreach (var api in item.gateway_list)
                                {
                                    if (!api.IsShow())
                                    {
                                        continue;
                                    }
                                    var apiInfo = new ApiInfo()
                                    {
                                        ApiID = api.gateway_id,
                                        ApiName = api.gateway_name,
                                        TradeIP = api.trade_ip,
                                        QuoteIP = api.quote_ip,
                                        QueryIp = api.query_ip,
                                        DisplayIP = api.display_ip
                                    };
                                    // is_fens is parsed as a boolean, and any unparsable text
                                    // leaves IsFens at its default.
                                    if (bool.TryParse(api.is_fens, out bool isFens))
                                    {
                                        apiInfo.IsFens = isFens;
                                    }
                                    counter.ApiInfos.Add(apiInfo);
                                }
                            }
                            fourCompany.CounterList.Add(counter);
                        }
                    }
                    CompanyCollection.Companies.Add(fourCompany);
                }
            }
            catch (Exception e)
            {
                // Companies added before the failure stay in CompanyCollection.Companies; the
                // failing company and all later ones are missing.
                LogHelper.Trade.LogError($"Load New Company Failed: [{e}]");
            }
        }

        /// <summary>获取服务器上的期货公司信息</summary>
        /// <returns></returns>
        public static async Task<List<ServerCompany>> GetCompanies()
        {
            try
            {
                bool isNeedGetCompaniesFromWeb = false;
                // The locally backed-up company version is compared with the remote one, and any
                // difference forces a fresh download from the web.
                var version = await FuturesDataBackupManager.Instance.QueryAsync(FuturesDataType.COMPANYVERSION.ToString());
                var remoteVersion = await FuturesWebDataHelper.GetFuturesVersionAsync();
                if (!string.Equals(version, remoteVersion))
                {
                    LogHelper.Trade.LogInfo($"localVersion:{version}, remoteVersion:{remoteVersion}, Get All Companies");
                    isNeedGetCompaniesFromWeb = true;
                }
                // The helper receives the URL, the download flag and the remote version.
                return await FuturesWebDataHelper.GetFuturesCompaniesAsync(HttpManager.GetReplaceUrl(UrlType.GET_FUTURES_COMPANY), isNeedGetCompaniesFromWeb, remoteVersion);

            }
            catch (Exception e)
            {
                // After any exception the list is fetched from the server with the download flag
                // forced on and no version. An exception from that second call reaches the caller.
                LogHelper.Trade.LogError(e.ToString());

                // 捕获异常也要从服务器获取
                return await FuturesWebDataHelper.GetFuturesCompaniesAsync(HttpManager.GetReplaceUrl(UrlType.GET_FUTURES_COMPANY), true, "");
            }
        }


        /// <summary>买方授权文件</summary>
        /// <param name="fileKey"></param>
        /// <returns></returns>
        public static async Task<bool> LoadAuthFile(string fileKey)
        {
            // An empty key means no authorisation file is needed, which counts as success.
            if (string.IsNullOrEmpty(fileKey))
            {
                return true;
            }
            // Authorisation files are stored in the dat folder under the application base
            // directory, named by their key.
            var baseDir = Path.Combine(ApplicationHelper.BaseDirectory, "dat");
            var fileFullName = Path.Combine(baseDir, fileKey);
            // Keys that resolve outside the dat folder, such as one with parent-directory
            // segments, are rejected.
            if (!IsWithinDirectory(baseDir, fileFullName))
            {
                LogHelper.Trade.LogError("File:" + fileKey + " invalid path");
                return false;
            }
            // An existing file is accepted as is; its MD5 is checked only right after it is
            // downloaded.
            if (File.Exists(fileFullName))
            {
                return true;
            }
            // useKeyAsName is true so the saved file has the same name as the path checked above.
            return await DownloadFile(fileKey, baseDir, true).ConfigureAwait(false);
        }

        /// <summary>卖方证书文件</summary>
        /// <param name="fileKey"></param>
        /// <param name="companyID"></param>
        /// <param name="certAddress"></param>
        /// <returns></returns>
        public static async Task<bool> LoadCertFile(string fileKey, string companyID, string certAddress)
        {
            // An empty key means no certificate is needed. Unlike the key check, a blank address
            // is treated as failure.
            if (string.IsNullOrEmpty(fileKey))
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(certAddress))
            {
                return false;
            }
            // The first three characters of the address pick the folder. Only smk, smi and sms are
            // accepted, giving prefix + "data" + companyID; for example, "smk" with company "12"
            // gives "smkdata12".
            string prefix = certAddress.Substring(0, 3);
            var folderName = "{0}data{1}";
            if (prefix == "smk" || prefix == "smi" || prefix == "sms")
            {
                folderName = string.Format(folderName, prefix, companyID);
            }
            else
            {
                return false;
            }
            var baseDir = Path.Combine(ApplicationHelper.BaseDirectory, folderName);
            // The company id becomes part of the folder name, so the folder is checked to stay
            // under the base directory.
            if (!IsWithinDirectory(ApplicationHelper.BaseDirectory, baseDir))
            {
                LogHelper.Trade.LogError("Cert folder invalid path:" + folderName);
                return false;
            }
            // A folder holding any file at all counts as already loaded.
            if (Directory.Exists(baseDir) && Directory.GetFiles(baseDir).Length > 0)
            {
                return true;
            }
            // The certificate is saved under the file name reported by the server rather than
            // under the key.
            return await DownloadFile(fileKey, baseDir).ConfigureAwait(false);
        }

        static async Task<bool> DownloadFile(string fileKey, string filePath, bool useKeyAsName = false)
        {
            try
            {
                // The server metadata must supply both a file name and an MD5; otherwise nothing
                // is downloaded.
                FutureWebFileInfo webFileInfo = await GetWebFileInfo(fileKey);
                if (webFileInfo == null || string.IsNullOrEmpty(webFileInfo.file_name) || string.IsNullOrEmpty(webFileInfo.file_md5))
                {
                    return false;
                }
                string fileFullName = Path.Combine(filePath, useKeyAsName ? fileKey : webFileInfo.file_name);
                // The target path is checked again here because the file name may come from the
                // server.
                if (!IsWithinDirectory(filePath, fileFullName))
                {
                    LogHelper.Trade.LogError("File:" + fileKey + " invalid path");
                    return false;
                }
                if (File.Exists(fileFullName))
                {
                    return true;
                }
                // The key is inserted into the download URL template. A null byte array means the
                // download failed.
                byte[] bytesResult = await HttpHelper.HttpByteArrayAsync(string.Format(HttpManager.GetReplaceUrl(UrlType.FUTURES_DOWNLOAD), fileKey), 4000);
                if (bytesResult == null)
                {
                    LogHelper.Trade.LogError("File:" + fileKey + " Download failed");
                    return false;
                }
                if (!Directory.Exists(filePath))
                {
                    // The target folder is created on demand, which the certificate folders need
                    // on first use.
                    Directory.CreateDirectory(filePath);
                }
                using (FileStream fs = new FileStream(fileFullName, FileMode.Create))
                {
                    fs.Write(bytesResult, 0, bytesResult.Length);
                }
                //校验MD5值
                if (!string.Equals(MD5CSharp.GetMD5HashFromFile(fileFullName), webFileInfo.file_md5, StringComparison.OrdinalIgnoreCase))
                {
                    // A file whose hash does not match is deleted, so later File.Exists checks in
                    // LoadAuthFile and LoadCertFile do not accept it.
                    LogHelper.Trade.LogError("File:" + fileKey + " MD5 failed");
                    File.Delete(fileFullName);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception, from the metadata call, the download or the file write, is logged
                // and reported as false.
                APMLogger.AddTradeExceptionAndLocal(e, "QuerySupport.DownloadFile", e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves both paths to absolute form and tests containment by prefix. The trailing
        /// separator stops siblings from matching: root "C:\app\dat\" rejects "C:\app\data\x",
        /// which would otherwise match "C:\app\dat".
        /// </summary>
        private static bool IsWithinDirectory(string baseDir, string path)
        {
            // An empty base is treated as the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith("" + Path.DirectorySeparatorChar))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            // The comparison ignores case, matching case-insensitive file systems.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static async Task<FutureWebFileInfo> GetWebFileInfo(string fileKey)
        {
            try
            {
                // The key is inserted into the file-info URL template.
                string result = await HttpHelper.HttpGetStringAsync(string.Format(HttpManager.GetReplaceUrl(UrlType.GET_FILE_INFO), fileKey), "application/x-www-form-urlencoded", 4000);
                if (string.IsNullOrEmpty(result))
                {
                    LogHelper.Trade.LogError("GetWebFileInfo is null:" + fileKey);
                    return null;
                }
                FutureWebFileRsp fileRsp = JsonParser.Instanse.DeserializeToStr<FutureWebFileRsp>(result);
                if (fileRsp == null)
                {
                    LogHelper.Trade.LogError("GetWebFileInfo is null:" + fileKey);
                    return null;
                }
                // Only code "0" with non-null data counts as success, and each failure is logged
                // with the key.
                if (fileRsp.code != "0" || fileRsp.data == null)
                {
                    LogHelper.Trade.LogError("GetWebFileInfo error:" + fileKey + " " + fileRsp.code);
                    return null;
                }
                return fileRsp.data;
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "QuerySupport.GetFileInfo", e.ToString());
                return null;
            }
        }

        #endregion


        /// <summary>
        /// Only good option-market securities are looked up. The variable is filled with the code
        /// model's TradeCode, and the result is empty when the security is not an option or has no
        /// code model.
        /// </summary>
        public static string GetExchangeCode(Security security)
        {
            string varietyCode = string.Empty;
            if (Security.IsGood(security) && security.Market.IsOption())
            {
                string symbol = security.Code.ToString();
                CodeModel codeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(symbol);
                if (codeModel != null)
                {
                    varietyCode = codeModel.TradeCode;
                }
            }
            return varietyCode;
        }
        /// <summary>
        /// Extension returning the code-database code for a Code_F, or string.Empty when it is bad
        /// or has no CodeModel.
        /// </summary>
        public static string GetJALSAVANCode(this Code_F code)
        {
            if (code.IsBad)
            {
                return string.Empty;
            }
            if (code.CodeModel != null)
            {
                return code.CodeModel.Code;
            }
            return string.Empty;
        }
        /// <summary>
        /// Extension returning the CodeModel market code, or string.Empty when the code is bad or
        /// has no CodeModel.
        /// </summary>
        public static string GetJALSAVANMarket(this Code_F code)
        {
            if (code.IsBad || code.CodeModel == null)
            {
                return string.Empty;
            }
            return code.CodeModel?.MarketCode;
        }
        /// <summary>
        /// Both outputs start empty. Success needs a market code and then both values to be
        /// non-whitespace, so a contract with a market but a blank code returns false.
        /// </summary>
        public static bool GetJALSAVANMarketCode(ContractInfo contractInfo, out string jalsavanMarket, out string jalsavanCode)
        {
            jalsavanMarket = string.Empty;
            jalsavanCode = string.Empty;
            if (string.IsNullOrEmpty(contractInfo.MarketCode))
            {
                return false;
            }
            jalsavanCode = contractInfo.Code;
            jalsavanMarket = contractInfo.MarketCode;
            return !string.IsNullOrWhiteSpace(jalsavanMarket) && !string.IsNullOrWhiteSpace(jalsavanCode);
        }
        /// <summary>
        /// Same rule for a Code_F: the values come from its CodeModel, and a bad code or one with
        /// no CodeModel returns false with empty outputs.
        /// </summary>
        public static bool GetJALSAVANMarketCode(Code_F code, out string jalsavanMarket, out string jalsavanCode)
        {
            jalsavanMarket = string.Empty;
            jalsavanCode = string.Empty;
            if (code.IsBad || code.CodeModel == null)
            {
                return false;
            }
            jalsavanCode = code.CodeModel.Code;
            jalsavanMarket = code.CodeModel.MarketCode;
            return !string.IsNullOrWhiteSpace(jalsavanMarket) && !string.IsNullOrWhiteSpace(jalsavanCode);
        }

        /// <summary>
        /// A null contract, or one without a usable market and code, is not a main contract.
        /// Otherwise the pair is checked as a Security by MainContractClass.
        /// </summary>
        public static bool IsMainContract(ContractInfo contractInfo)
        {
            if (contractInfo == null)
            {
                return false;
            }
            if (GetJALSAVANMarketCode(contractInfo, out string market, out string code))
            {
                var mainContract = new Security(market, code);
                return MainContractClass.Getinstance().IsMainContract(mainContract); //转换主力合约
            }
            return false;
        }

        /// <summary>
        /// Same check for a Code_F, returning false for null or bad codes and for codes that
        /// GetJALSAVANMarketCode cannot resolve.
        /// </summary>
        public static bool IsMainContract(Code_F code)
        {
            if (code == null || code.IsBad)
            {
                return false;
            }
            if (GetJALSAVANMarketCode(code, out string market, out string getCode))
            {
                var mainContract = new Security(market, getCode);
                return MainContractClass.Getinstance().IsMainContract(mainContract); //转换主力合约
            }
            return false;
        }
    }
}
