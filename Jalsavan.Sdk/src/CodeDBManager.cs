/*
 * Keeps a local contract code database in step with a quote server and answers code lookups
 * through two in-memory caches. Update pushes and explicit calls go through DownloadCodeFile,
 * which either applies an incremental add/delete list or, on first use or when the server answers
 * -104, downloads a zipped full list and loads its lines into CodeDB. The update time stored in
 * update.txt under data/code drives both choices. Lookups check a negative cache, then a positive
 * cache, then CodeDB. GetCodeModelfromWeb can fetch a single missing code from the server and add
 * it to the database and to both caches.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Util;
using Privotec.Util.Logs;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json.Serialization;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// All state is static, so every caller shares one set of caches and one circuit breaker.
    /// </summary>
    public class CodeDBManager
    {
        /// <summary>
        /// Positive cache keyed by code. It only ever holds non-null models, and entries are
        /// dropped when an update adds or deletes that code.
        /// </summary>
        private static ConcurrentDictionary<string, CodeModel> _codesDic;
        /// <summary>
        /// Negative cache of codes that a web lookup failed to resolve. Only the keys matter, since
        /// each value is the code itself. GetCodeModel returns null for these codes without
        /// touching CodeDB until an update removes them.
        /// </summary>
        private static ConcurrentDictionary<string, string> _codesFailedDic;
        private static readonly string _versionPath;
        private static List<string> _futureTradeMarket;
        private static List<string> _optionTradeMarket;
        private static List<string> _arbitrageTradeMarket;
        private static List<string> _stockOptionTradeMarket;
        private static List<string> _stockTradeMarket;
        /// <summary>
        /// Market lists used only for key search. They differ from the trade lists: the futures
        /// list adds CommodityIndex and leaves out DaLianAvgFutures, and the options list also
        /// covers both stock option markets.
        /// </summary>
        private static List<string> _allSupportedFuturesMarket;
        private static List<string> _allSupportedOptionMarket;
        /// <summary>
        /// Gate shared by all GetCodeModelfromWeb calls. Responses with an error code count against
        /// it, and once it trips, the method returns null without sending a request.
        /// </summary>
        private static CircuitBreaker circuitBreaker;

        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "code");
        private static string StockNameFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stockname");
        /// <summary>
        /// Runs on first use of the class. Besides filling the lists, it subscribes to code update
        /// pushes and installs GetCodeModel as the CodeModelHelper lookup, so neither is active
        /// until something touches this class.
        /// </summary>
        static CodeDBManager()
        {
            _codesDic = new ConcurrentDictionary<string, CodeModel>();
            _codesFailedDic = new ConcurrentDictionary<string, string>();
            _versionPath = "update.txt";
            _futureTradeMarket = new List<string>()
            {
                Markets.ShangHaiFutures.ToString(),
                Markets.DaLianFutures.ToString(),
                Markets.ZhengZhouFutures.ToString(),
                Markets.GuangZhouFutures.ToString(),
                Markets.IndexFuture.ToString(),
                Markets.DaLianAvgFutures.ToString(),
            };
            _optionTradeMarket = new List<string>()
            {
                Markets.DLOption.ToString(),
                Markets.IndexOption.ToString(),
                Markets.SHOption.ToString(),
                Markets.ZZOption.ToString(),
                Markets.GZOption.ToString(),
                Markets.ZZSOption.ToString(),
            };
            _arbitrageTradeMarket = new List<string>()
            {
                Markets.UDFM.ToString(),
                Markets.UZFM.ToString(),
                Markets.UGAM.ToString(),
            };
            _stockOptionTradeMarket = new List<string>()
            {
                Markets.SHANGFOption.ToString(),
                Markets.SHENFOption.ToString(),
            };
            _stockTradeMarket = new List<string>()
            {
                Markets.ShanghaiFund.ToString(),
                Markets.ShenzhenFund.ToString(),
            };
            _allSupportedFuturesMarket = new List<string>()
            {
                Markets.CommodityIndex.ToString(),
                Markets.ZhengZhouFutures.ToString(),
                Markets.IndexFuture.ToString(),
                Markets.DaLianFutures.ToString(),
                Markets.ShangHaiFutures.ToString(),
                Markets.GuangZhouFutures.ToString(),
            };
            _allSupportedOptionMarket = new List<string>()
            {
                Markets.SHOption.ToString(),
                Markets.ZZOption.ToString(),
                Markets.SHANGFOption.ToString(),
                Markets.SHENFOption.ToString(),
                Markets.IndexOption.ToString(),
                Markets.DLOption.ToString(),
                Markets.ZZSOption.ToString(),
                Markets.GZOption.ToString(),
            };
            circuitBreaker = new CircuitBreaker(1000, 3, 3000);

            ConsoleEvents.CodeUpdatePushEvent += ConsoleEvents_CodeUpdatePushEvent;
            CodeModelHelper.GetCodeModel = GetCodeModel;
        }

        /// <summary>
        /// Compares the pushed time with the stored update time and starts a download only when
        /// they differ or no time is stored yet. The download is started without being awaited, so
        /// this handler returns at once and any download error is logged inside DownloadCodeFile.
        /// </summary>
        private static void ConsoleEvents_CodeUpdatePushEvent(string data)
        {
            try
            {
                LogHelper.Quote.LogInfo("Code Push Update ：" + data);
                if (!string.IsNullOrEmpty(data))
                {
                    var model = JsonHelper.DeserializeObjectByString<CodePushData>(data);
                    if (model != null)
                    {
                        var filePath = Path.Combine(FilePath, _versionPath);
                        if (File.Exists(filePath) && File.ReadAllText(filePath) == model.Time)
                        {
                            LogHelper.Quote.LogInfo($"codeinfo no update");
                            return;
                        }
                        else
                        {
                            _ = DownloadCodeFile();
                        }
                    } 
                }
            }
            catch(Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.ConsoleEvents_CodeUpdatePushEvent", "");
            }
        }

        /// <summary>
        /// Public entry for a sync. It awaits DownloadFileAsync and swallows any exception after
        /// logging it, so callers never see a failure.
        /// </summary>
        public static async Task DownloadCodeFile()
        {
            try
            {
                await DownloadFileAsync();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.DownloadCodeFile", "");
            }
        }

        /// <summary>
        /// Resolves a code from memory first and from CodeDB second. A code missing from CodeDB is
        /// not added to the negative cache here, so each later call queries the database again. An
        /// exception returns whatever model was found before it, which may be null.
        /// </summary>
        public static CodeModel GetCodeModel(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            CodeModel newModel = null;

            try
            {
                if (_codesFailedDic.TryGetValue(code, out _))
                {
                    return null;
                }
                newModel = _codesDic.TryGetValue(code, out var contractModel) ? contractModel : null;
                if (newModel == null)
                {
                    newModel = CodeDB.GetCodeModel(code);
                    if (newModel != null)
                    {
                        _codesDic.AddOrUpdate(code, newModel, (k, oldValue) => { return newModel; });
                    }
                }
                return newModel;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.GetCodeModel", "");
                return newModel;
            }
        }

        /// <summary>
        /// Returns the rows of the markets tied to each product class. Any other class yields a new
        /// empty list rather than null.
        /// </summary>
        public static List<CodeModel> GetCodeModelsByProductClass(ProductClass productClass)
        {
            switch (productClass)
            {
                case ProductClass.Futures:
                    return CodeDB.QueryByMarketCodes(_futureTradeMarket);
                case ProductClass.Options:
                    return CodeDB.QueryByMarketCodes(_optionTradeMarket);
                case ProductClass.Combination:
                    return CodeDB.QueryByMarketCodes(_arbitrageTradeMarket);
                case ProductClass.StockOption:
                    return CodeDB.QueryByMarketCodes(_stockOptionTradeMarket);
                case ProductClass.Stock:
                    return CodeDB.QueryByMarketCodes(_stockTradeMarket);
                default:
                    return new();
            }
        }

        /// <summary>
        /// Fetches one code from the quote server when it is not in the local database. An error
        /// code or missing data counts toward the circuit breaker and marks the code failed. An
        /// empty result list or an exception also marks it failed, but neither counts toward the
        /// breaker.
        /// </summary>
        public static CodeModel GetCodeModelfromWeb(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            if (!circuitBreaker.IsAllowExecute)
            {
                LogHelper.Quote.LogError("GetCodeModelfromWeb is Fused");
                return null;
            }
            CodeModel newModel = null;
            try
            {
                // The request asks for the same code under three keys, quote, origin and show,
                // joined into one comma and semicolon separated string.
                var arrayList = new Dictionary<string, string>
                {
                    { "spare_key", $"quote,{code};origin,{code};show,{code}" }
                };
                var post1 = JsonHelper.SerializeObjectByModel(arrayList);
                var val = HttpHelper.HttpPostString(HttpManager.GetReplaceUrl(UrlType.QuotesCodeUrl), post1, "application/json", 2000);

                var responseResult = JsonHelper.DeserializeObjectByString<ApiResponse<Data>>(val);
                // When the response could not be parsed, the null-conditional gives null, which is
                // not 0, so the condition short-circuits before responseResult.Data is read.
                if (responseResult?.Code != 0 || responseResult.Data == null)
                {
                    circuitBreaker.SetErrorCount();
                    _codesFailedDic.AddOrUpdate(code, code, (k, oldValue) => { return code; });
                    return null;
                }
                var data = responseResult.Data;
                if (data != null && data.DataList != null && data.DataList.Count > 0)
                {
                    // Only the first returned row is inserted. The model is then read back from
                    // CodeDB, so the cached value matches what the database parsed.
                    CodeDB.InsertData(new List<string> { data.DataList[0] }, false);
                    newModel = CodeDB.GetCodeModel(code);
                    if (newModel != null)
                    {
                        _codesDic.AddOrUpdate(code, newModel, (k, oldValue) => { return newModel; });
                        AddContractInfosFromQuotes(newModel);
                    }
                }
                else
                {
                    _codesFailedDic.AddOrUpdate(code, code, (k, oldValue) => { return code; });
                }
                LogHelper.Quote.LogInfo($"GetCodeModelfromWeb : {val}");
                return newModel;
            }
            catch (Exception ex)
            {
                _codesFailedDic.AddOrUpdate(code, code, (k, oldValue) => { return code; });
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.GetCodeModel", "");
                return newModel;
            }
        }

        /// <summary>
        /// Turns the model into a contract info and appends it to
        /// QuerySupport.ContractInfosFromQuotes, unless an entry with the same Symbol and
        /// MarketCode is already there. This keeps repeated web lookups of one code from adding
        /// duplicates.
        /// </summary>
        private static void AddContractInfosFromQuotes(CodeModel codeModel)
        {
            var contract = QuerySupport.ConvertCodelModelToContractInfo(codeModel, codeModel.ProductClass);
            var contractInfo = QuerySupport.ContractInfosFromQuotes.Find(o => o.Symbol == contract.Symbol && o.MarketCode == contract.MarketCode);
            if (contractInfo == null)
            {
                QuerySupport.ContractInfosFromQuotes.Add(contract);
            }
        }

        /// <summary>
        /// Applies an incremental update since the stored time. It returns 0 on success, -104 when
        /// the server sends that code (DownloadFileAsync then reloads everything), -1 for an empty
        /// or unusable reply, and -2 on an exception. Reading update.txt throws if the file is
        /// missing, which ends up as -2.
        /// </summary>
        private static async Task<ResultInfo> UpdateCodeDataInfo()
        {
            try
            {
                var time = File.ReadAllText(Path.Combine(FilePath, _versionPath));
                var url = string.Format(HttpManager.GetReplaceUrl(UrlType.QuotesCodeUpdateUrl), time, "v2");
                var val = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded");
                if (string.IsNullOrEmpty(val))
                {
                    return new ResultInfo(-1, "request update code failed");
                }
                var responseResult = JsonHelper.DeserializeObjectByString<ApiResponse<UpdateData>>(val);
                if (responseResult != null && responseResult.Code == -104)
                {
                    return new ResultInfo(-104, "-104 no update code : " + val);
                }
                if (responseResult == null || responseResult.Code != 0 || responseResult.Data == null)
                {
                    return new ResultInfo(-1, "no update code : " + val);
                }
                var data = responseResult.Data;
                var dels = data.Del;
                if (dels != null && dels.Count > 0)
                {
                    // Deletions are applied before additions, so a code that appears in both lists
                    // ends up present.
                    CodeDB.DeleteData(dels);
                    DeleteCodeCache(dels);
                }
                var adds = data.Add;
                if (adds != null && adds.Count > 0)
                {
                    CodeDB.InsertData(adds, false);
                    // Codes that were added are also evicted from both caches, so the next
                    // GetCodeModel reads the new row and a previously failed code becomes
                    // resolvable again.
                    DeleteCodeCache(adds);
                }
                if (!string.IsNullOrEmpty(data.Time))
                {
                    // The stored time only moves forward after both database steps succeed. A
                    // failure part-way leaves the old time, and the next update asks for the same
                    // range again.
                    SetUpdateTime(data.Time);
                }
                LogHelper.Quote.LogInfo($"update codeInfo success, new update time is {data.Time}");
                return new ResultInfo(0, "request update code success");
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.UpdateCodeDataInfo", "");
                return new ResultInfo(-2, "request update code failed");
            }
        }


        /// <summary>
        /// Each entry is expected as two parts separated by a pipe, and the first part is the cache
        /// key. For example, "abc|def" evicts "abc" from both caches, while "abc" or "a|b|c" is
        /// skipped.
        /// </summary>
        private static void DeleteCodeCache(List<string> dels)
        {
            dels.ForEach(o =>
            {
                var splits = o.Split('|');
                if (splits.Length == 2)
                {
                    _codesDic.TryRemove(splits[0], out _);
                    _codesFailedDic.TryRemove(splits[0], out _);
                }
            });
        }

        /// <summary>
        /// Reads update.txt as Unix seconds. A missing file gives DateTime.MinValue, and text that
        /// is not a number makes Convert.ToInt64 throw.
        /// </summary>
        private static DateTime GetUpdateTime()
        {
            var updatetime = DateTime.MinValue;
            var timepath = Path.Combine(FilePath, "update.txt");
            if (File.Exists(timepath))
            {
                updatetime = ConvertTimestampToDateTime(Convert.ToInt64(File.ReadAllText(timepath)));
            }
            return updatetime;
        }

        /// <summary>
        /// Overwrites update.txt with the raw time string. The directory must already exist,
        /// because WriteAllText does not create it.
        /// </summary>
        private static void SetUpdateTime(string updatetime)
        {
            var timepath = Path.Combine(FilePath, "update.txt");
            File.WriteAllText(timepath, updatetime);
        }

        /// <summary>
        /// Deleting every .txt file under the code folder, update.txt included, makes the next
        /// DownloadFileAsync take the full-download branch. The stockname folder is removed
        /// recursively, but only when the code folder exists, because the early return skips it.
        /// </summary>
        public static void DeleteUpdateTxt()
        {
            try
            {
                if (!Directory.Exists(FilePath))
                {
                    return;
                }
                foreach (var txtpath in Directory.GetFiles(FilePath, "*.txt"))
                {
                    // 删除文件
                    File.Delete(txtpath);
                }
                if (!Directory.Exists(StockNameFilePath))
                {
                    return;
                }
                Directory.Delete(StockNameFilePath, true);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DeleteUpdateTxt.CodeDBManager", "");
            }
        }

        /// <summary>
        /// Chooses between incremental and full sync. The incremental path needs a non-empty
        /// update.txt, an existing code.db and an existing contract table. If any of these is
        /// missing, the database and table are created when needed and the full list is downloaded.
        /// </summary>
        private static async Task DownloadFileAsync()
        {
            try
            {
                var updateTimePath = Path.Combine(FilePath, _versionPath);
                var codeDBPath = Path.Combine(FilePath, "code.db");
                if (File.Exists(updateTimePath) && !string.IsNullOrEmpty(File.ReadAllText(updateTimePath)) && File.Exists(codeDBPath) && CodeDB.IsExistContractDBTable())
                {
                    var resultInfo = await UpdateCodeDataInfo();
                    if (resultInfo.ErrorNo == -104)
                    {
                        await GetAllCodeInfo();
                    }
                }
                else        //第一次使用获取全部合约数据
                {
                    bool isOpenSuccess = CodeDB.CheckAndCreateDB();
                    // If the database cannot be opened or created, the method returns without
                    // downloading, and nothing is logged here.
                    if (!isOpenSuccess)
                    {
                        return;
                    }
                    if (!CodeDB.IsExistContractDBTable())
                    {
                        CodeDB.CreateContractDB();
                    }
                    await GetAllCodeInfo();
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.DownloadFileAsync", "");
            }
        }

        /// <summary>
        /// Downloads and loads the full code list. The two throws for a failed request come before
        /// the inner try, so they reach the catch in DownloadFileAsync. Failures after that point
        /// are logged here, and the temp file is removed in every case.
        /// </summary>
        private static async Task GetAllCodeInfo()
        {
            var url = HttpManager.GetReplaceUrl(UrlType.QuotesAllCode);
            var val = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded");
            if (string.IsNullOrEmpty(val))
            {
                throw new Exception("requeset codeinfo failed");
            }
            var responseResult = JsonHelper.DeserializeObjectByString<ApiResponse<FlieData>>(val);
            if (responseResult?.Code != 0 || responseResult.Data == null)
            {
                throw new Exception("requeset codeinfo failed");
            }

            var filedata = responseResult.Data;

            // GetTempFileName creates an empty file right away, which is why the finally block
            // deletes it even if the download never writes to it.
            var tempZipPath = Path.GetTempFileName();
            try
            {
                // 将二进制数据写入临时文件
                var uri = filedata.Url;
                var targetFileName = filedata.FileName;
                byte[] fileBytes = await HttpHelper.HttpByteArrayAsync(uri, 4000);
                using (var stream = new FileStream(tempZipPath, FileMode.Create))
                {
                    stream.Write(fileBytes, 0, fileBytes.Length);
                }

                // 解压缩 ZIP 文件
                using (var archive = ZipFile.OpenRead(tempZipPath))
                {
                    ZipArchiveEntry entryToExtract = null;

                    // 查找压缩包中的第一个文件
                    foreach (var entry in archive.Entries)
                    {
                        // Directory entries in a zip have an empty Name, so this picks the first
                        // real file entry and ignores any others.
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            entryToExtract = entry;
                            break;
                        }
                    }

                    if (entryToExtract == null)
                    {
                        throw new Exception("no zip file found in archive");
                    }

                    // 解压缩文件到目标文件
                    var basePath = Path.GetFullPath(FilePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    var extractPath = Path.GetFullPath(Path.Combine(FilePath, targetFileName));
                    if (!extractPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception("invalid code file name : " + targetFileName);
                    }
                    var directoryPath = Path.GetDirectoryName(extractPath);
                    if (!Directory.Exists(directoryPath) && !string.IsNullOrEmpty(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }
                    // The entry is written under the server-supplied FileName, not the entry's own
                    // name, and replaces any existing file.
                    entryToExtract.ExtractToFile(extractPath, true);

                    // Each line of the extracted file is one row for CodeDB. The update time is
                    // written only after the insert returns, so a failed insert leaves update.txt
                    // unchanged.
                    CodeDB.InsertData(ReadTxtFiles(extractPath), true);
                    if (!string.IsNullOrEmpty(filedata.UpdateTime))
                    {
                        SetUpdateTime(filedata.UpdateTime);
                    }
                    LogHelper.Quote.LogInfo($"GetAllCodeInfo codeInfo success, new update time is {filedata.UpdateTime}");
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.GetAllCodeInfo", "");
            }
            finally
            {
                File.Delete(tempZipPath);
            }
        }

        /// <summary>
        /// Interprets the value as seconds since the Unix epoch in UTC. For example, 86400 gives
        /// one day after the epoch. Values outside the range DateTimeOffset supports throw.
        /// </summary>
        public static DateTime ConvertTimestampToDateTime(long timestampInSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestampInSeconds).UtcDateTime;
        }

        /// <summary>
        /// Despite the parameter name, this expects a file path and returns its lines in order. A
        /// missing file gives an empty list instead of an exception.
        /// </summary>
        static List<string> ReadTxtFiles(string directoryPath)
        {
            if (!File.Exists(directoryPath))
            {
                return new List<string>();
            }
            var fileContents = new List<string>();
            foreach (var line in File.ReadLines(directoryPath))
            {
                fileContents.Add(line);
            }
            return fileContents;
        }


        /// <summary>
        /// Runs the key search on the thread pool so the caller is not blocked by the database
        /// query. The futures and options search lists limit which markets can match.
        /// </summary>
        public static async Task<List<CodeModel>> GetCodeModelByKeyAsync(string key)
        {
            return await Task.Run(() =>
            {
                if (LogHelper.Quote.EnableDebugLog)
                {
                    // The stopwatch is shared and is started once and left running, so the cost is
                    // the difference between two readings rather than a reset-and-measure.
                    if (!BenchMarkManager.Current.PerformanceStopwatch.IsRunning)
                    {
                        BenchMarkManager.Current.PerformanceStopwatch.Start();
                    }
                    var st1 = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds;
                    var result = CodeDB.QueryByKey(key, _allSupportedFuturesMarket, _allSupportedOptionMarket);
                    var st2 = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds - st1;
                    LogHelper.Quote.PerformanceLog($"CodeDBManager GetCodeModelByKeyCost:{st2}ms");
                    return result;
                }
                else
                {
                    return CodeDB.QueryByKey(key, _allSupportedFuturesMarket, _allSupportedOptionMarket);
                }
            });
        }

        /// <summary>
        /// Returns an empty string rather than null when the code cannot be resolved, including for
        /// a null or empty code and for codes in the negative cache.
        /// </summary>
        public static string GetSecurityName(string code)
        {
            var codeModel = GetCodeModel(code);
            if (codeModel != null)
            {
                return codeModel.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// 异步获取期权的code Security
        /// </summary>
        /// <param name="security"></param>
        /// <param name="isDisplayCode"></param>
        /// <returns></returns>
        public static async Task<string> AsyncGetOptionCodeByKey(Security security, bool isDisplayCode = false)
        {
            // Moves the lookup onto the thread pool. The flag picks the display code or the trade
            // code, and both fall back the same way.
            return await Task.Run(() =>
            {
                return isDisplayCode ? GetOptionDisplayCode(security) : GetOptionTradeCode(security);
            });
        }

        /// <summary>
        /// 获取期权的code Security
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static string GetOptionTradeCode(Security security)
        {
            // Codes that are neither options nor OTC funds are returned unchanged without a
            // lookup. An option with no model also falls back to its raw code, so an empty string
            // means only a null or bad security or an exception.
            try
            {
                if (Security.IsNullOrBad(security)) return "";
                if (!security.Market.IsOption() && !security.IsOtcFund()) return security.Code.ToString();

                var codeModel = GetCodeModel(security.Code.ToString());
                return codeModel != null ? codeModel.TradeCode : security.Code.ToString();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.GetOptionCodeByKey", "");
                return "";
            }
        }

        /// <summary>
        /// 获取期权的code Security
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static string GetOptionDisplayCode(Security security)
        {
            // Same fallbacks as GetOptionTradeCode, but returns DisplayCode from the model. The
            // exception log reuses the same location tag.
            try
            {
                if (Security.IsNullOrBad(security)) return "";
                if (!security.Market.IsOption() && !security.IsOtcFund()) return security.Code.ToString();

                var codeModel = GetCodeModel(security.Code.ToString());
                return codeModel != null ? codeModel.DisplayCode : security.Code.ToString();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.GetOptionCodeByKey", "");
                return "";
            }
        }
    }


    /// <summary>
    /// Shared response wrapper. A Code of 0 is treated as success, and -104 is given its own
    /// meaning only by UpdateCodeDataInfo.
    /// </summary>
    public class ApiResponse<T>
    {
        public int Code { get; set; }
        public string Msg { get; set; }
        public T Data { get; set; }
    }

    /// <summary>
    /// Full-list reply: where to download the zip, the name to extract it to under the code folder,
    /// and the time to store afterwards.
    /// </summary>
    public class FlieData
    {
        public string UpdateTime { get; set; }
        public string Url { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// Incremental reply. Each Add and Del entry is one database row string, and the cache eviction
    /// reads its code from the part before the pipe.
    /// </summary>
    public class UpdateData
    {
        public string Time { get; set; }
        public List<string> Add { get; set; }
        public List<string> Del { get; set; }
    }

    public class CodePushData
    {
        public string Time { get; set; }
    }

    public class Data
    {
        /// <summary>
        /// Maps the JSON field "data" to this list, so a single-code reply nests its rows one level
        /// below ApiResponse.Data.
        /// </summary>
        [JsonPropertyName("data")]
        public List<string> DataList { get; set; }
    }
}
