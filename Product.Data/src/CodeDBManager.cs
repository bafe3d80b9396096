/*
 * Resolves contract code strings to CodeModel objects and keeps a local code database in step with
 * a server. Lookups check the failed-code set first, then the in-memory cache, then CodeDB;
 * GetCodeModelfromWeb asks the server behind a circuit breaker, inserts the result into CodeDB and
 * caches it. Syncing starts from a push event or a call to DownloadCodeFile, which runs
 * DownloadFileAsync. That step applies an incremental add/delete list when a version file and
 * database already exist, and otherwise, or when the server answers -104, downloads and unpacks a
 * full zipped code list. The two dictionaries and the "update.txt" version file under data/code
 * are the state these paths share.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using Flight.Base;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Privotec.Util.Logs;
using Jalsavan.Sdk;
using System.Windows;


namespace Product.Data
{
    /// <summary>
    /// 代码信息查询类
    /// </summary>
    public class CodeDBManager : ICodeDBManagerService, ICodeDBAccessorService
    {

        /// <summary>
        /// Market lists for the stock-option and stock product classes; ProductClass.Stock queries
        /// the two fund markets listed here.
        /// </summary>
        private static List<string> _stockOptionTradeMarket = new List<string>
        {
            Markets.SHANGFOption.ToString(),
            Markets.SHENFOption.ToString()
        };

        private static List<string> _stockTradeMarket = new List<string>
        {
            Markets.ShanghaiFund.ToString(),
            Markets.ShenzhenFund.ToString()
        };

        //本地文件目录
        private string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "code");
        //名称文件
        private string StockNameFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stockname"); // 计算文件名称路径

        /// <summary>
        /// Positive cache from code to model, filled by GetCodeModel and GetCodeModelfromWeb;
        /// DeleteCodeCache evicts single codes after an incremental sync so the next lookup rereads
        /// CodeDB.
        /// </summary>
        private ConcurrentDictionary<string, CodeModel> _codesDic = new ConcurrentDictionary<string, CodeModel>();
        /// <summary>
        /// Codes whose web lookup failed; GetCodeModel returns null for them without touching
        /// CodeDB. In this class an entry leaves only through DeleteCodeCache, that is, when an
        /// incremental sync lists that code.
        /// </summary>
        private ConcurrentDictionary<string, string> _codesFailedDic = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Name of the version file under FilePath, holding the server's last update time as text;
        /// other methods build the same path with the literal "update.txt".
        /// </summary>
        private readonly string _versionPath = "update.txt";

        /// <summary>
        /// 期货交易市场
        /// </summary>
        private List<string> _futureTradeMarket = new List<string>
        {
            Markets.ShangHaiFutures.ToString(),
            Markets.DaLianFutures.ToString(),
            Markets.ZhengZhouFutures.ToString(),
            Markets.GuangZhouFutures.ToString(),
            Markets.IndexFuture.ToString(),
            Markets.DaLianAvgFutures.ToString(),
        };

        /// <summary>
        /// 期权交易市场
        /// </summary>
        private List<string> _optionTradeMarket = new List<string>
        {
            Markets.DLOption.ToString(),
            Markets.DLSOption.ToString(),
            Markets.IndexOption.ToString(),
            Markets.SHOption.ToString(),
            Markets.ZZOption.ToString(),
            Markets.GZOption.ToString(),
            Markets.ZZSOption.ToString(),
        };

        /// <summary>
        /// 套利交易市场
        /// </summary>
        private List<string> _arbitrageTradeMarket = new List<string>
        {
            Markets.UDFM.ToString(),
            Markets.UZFM.ToString(),
            Markets.UGAM.ToString()
        };

        //全部支持的期货市场

        private List<string> _allSupportedFuturesMarket = new List<string>
        {
            Markets.CommodityIndex.ToString(),
            Markets.ZhengZhouFutures.ToString(),
            Markets.IndexFuture.ToString(),
            Markets.DaLianFutures.ToString(),
            Markets.ShangHaiFutures.ToString(),
            Markets.GuangZhouFutures.ToString(),
        };

        //全部支持的期权市场
        private List<string> _allSupportedOptionMarket = new List<string>
        {
            Markets.SHOption.ToString(),
            Markets.ZZOption.ToString(),
            Markets.SHANGFOption.ToString(),
            Markets.SHENFOption.ToString(),
            Markets.IndexOption.ToString(),
            Markets.DLOption.ToString(),
            Markets.DLSOption.ToString(),
            Markets.ZZSOption.ToString(),
            Markets.GZOption.ToString(),
        };

        /// <summary>
        ///  定义流量熔断器
        /// </summary>
        private CircuitBreaker circuitBreaker = new CircuitBreaker(1000, 3, 3000);

        /// <summary>
        /// 替换为从主服务器获取code
        /// 1. 优先从本地数据库获取code
        /// 2. 本地没有code，去主服务器查询code，成功则插入本地数据库
        /// 
        /// </summary>
        public CodeDBManager()
        {
            // Subscribes to code pushes and routes the static CodeModelHelper lookup to this
            // instance, so a second instance would take over that delegate and add a second push
            // handler.
            AppService.ConsoleEvent.CodeUpdatePushEvent += ConsoleEvents_CodeUpdatePushEvent;
            //初始化GetCodeModel
            CodeModelHelper.GetCodeModel = GetCodeModel;
        }

        /// <summary>
        /// code推送更新处理
        /// </summary>
        private void ConsoleEvents_CodeUpdatePushEvent(string data)
        {
            // Reacts to a push by comparing its Time with the stored version text; a match skips
            // the sync, anything else starts a download whose returned task is discarded because
            // DownloadCodeFile logs its own failures.
            try
            {
                LogHelper.Quote.LogInfo("Code Push Update ：" + data);
                // Empty payloads and payloads that deserialize to null are ignored.
                if (!string.IsNullOrEmpty(data))
                {
                    var model = JsonHelper.DeserializeObjectByString<CodePushData>(data);
                    if (model != null)
                    {
                        string codeversonpath = Path.Combine(FilePath, _versionPath);

                        // The comparison is an exact string match on the whole file; a missing
                        // file, or text differing in any character such as a trailing newline,
                        // always triggers a download.
                        if (File.Exists(codeversonpath) && File.ReadAllText(codeversonpath) == model.Time)
                        {
                            LogHelper.Quote.LogInfo("codeinfo no update");
                            //相等不更新
                            return;
                        }
                        //有更新  走增量更新逻辑
                        _ = DownloadCodeFile();
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.ConsoleEvents_CodeUpdatePushEvent", "");
            }
        }

        /// <summary>
        /// 下载code文件
        /// </summary>
        public async Task DownloadCodeFile()
        {
            // DownloadFileAsync already catches and logs, so this catch only covers failures
            // outside that method's own try block.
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
        /// 根据服务端推送接口获取codeModel，如果本地没有，再走主服务器接口
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public CodeModel GetCodeModel(string code)
        {
            // Null or empty codes return null at once. GetCodeModel never calls the server; a
            // CodeDB miss returns null and is neither cached nor marked failed, so the next call
            // queries CodeDB again.
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            CodeModel codeModel = null;
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                // A code in the failed set is rejected before the cache, so even a cached model is
                // hidden while the code is marked failed.
                if (_codesFailedDic.TryGetValue(code, out _))
                {
                    return null;
                }
                codeModel = _codesDic.TryGetValue(code, out var value) ? value : null;
                if (codeModel == null)
                {
                    codeModel = CodeDB.GetCodeModel(code);
                    if (codeModel != null)
                    {
                        // AddOrUpdate lets a concurrent caller's entry be replaced by this one
                        // rather than throwing on a duplicate key.
                        _codesDic.AddOrUpdate(code, codeModel, (k, oldValue) => codeModel);
                    }
                }
                return codeModel;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.GetCodeModel", "");
                // Returns whatever was found before the exception, which is null unless CodeDB had
                // already returned a model.
                return codeModel;
            }
            finally
            {
                sw.Stop();
                // The finally block also times early returns and exceptions; anything over 50 ms
                // is logged as a warning.
                if (sw.ElapsedMilliseconds > 50)
                {
                    LogHelper.Quote.LogWarn($"CodeDBManager GetCodeModel slow, code:{code}, elapsedTime:{sw.ElapsedMilliseconds}ms");
                }
            }
        }

        /// <summary>
        /// 根据产品类型获取相关codeModel
        /// 增加类型判断，仅对期权/期货进行筛查
        /// </summary>
        /// <param name="productClass"></param>
        /// <returns></returns>
        public List<CodeModel> GetCodeModelsByProductClass(ProductClass productClass)
        {
            // Maps a product class to its market list for CodeDB; unlisted classes get an empty
            // list. There is no catch, so query exceptions reach the caller after the timing log.
            // The futures list here includes DaLianAvgFutures but not CommodityIndex, unlike the
            // list used for key search.
            Stopwatch st = new Stopwatch();
            st.Start();
            try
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
                        return new List<CodeModel>();
                }
            }
            finally
            {
                st.Stop();
                if (st.ElapsedMilliseconds > 50)
                {
                    LogHelper.Quote.LogWarn($"CodeDBManager GetCodeModelsByProductClass process slow: {productClass}, elapsed:{st.ElapsedMilliseconds}");
                }
            }
        }

        //代码查询接口
        /// <summary>
        /// 从web端获取code完整信息
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public CodeModel GetCodeModelfromWeb(string code)
        {
            // When the breaker disallows calls, the method returns null without marking the code
            // failed, so a later call can try again.
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            if (!circuitBreaker.IsAllowExecute)
            {
                LogHelper.Quote.LogError("GetCodeModelfromWeb is Fused");
                return null;
            }
            CodeModel codeModel = null;
            try
            {
                //需要存入index
                string sparekey = $"quote,{code};origin,{code};show,{code}";
                // The body has a single spare_key field repeating the code under three labels; for
                // code "ABC" it reads "quote,ABC;origin,ABC;show,ABC".
                var requestData = new Dictionary<string, string>
                {
                    ["spare_key"] = sparekey
                };
                string versonurl = HttpManager.GetReplaceUrl(UrlType.SyncCodeMarket);
                string jsonString = JsonHelper.SerializeObjectByModel(requestData);
                // Synchronous POST on the calling thread, so callers block until the HTTP helper
                // returns.
                string json = HttpHelper.HttpPostString(versonurl, jsonString, "application/json", 2000, null, null, null);

                ApiResponse<Data> response = JsonHelper.DeserializeObjectByString<ApiResponse<Data>>(json);

                // A null response makes response?.Code null, which is not 0, so the Data access is
                // skipped; a nonzero code or missing data counts as a breaker error and marks the
                // code failed.
                if (response?.Code != 0 || response.Data == null)
                {
                    circuitBreaker.SetErrorCount();
                    _codesFailedDic.AddOrUpdate(code, code, (k, oldValue) => code);
                    return null;
                }

                var data = response.Data;
                // Only the first returned line is inserted. An empty list marks the code failed
                // but is not counted as a breaker error.
                if (data != null && data.DataList != null && data.DataList.Count > 0)
                {
                    CodeDB.InsertData(new List<string> { data.DataList[0] }, false);
                    // The model is reread from CodeDB after the insert; if that read returns null,
                    // nothing is cached and the code is not marked failed.
                    codeModel = CodeDB.GetCodeModel(code);
                    if (codeModel != null)
                    {
                        _codesDic.AddOrUpdate(code, codeModel, (k, oldValue) => codeModel);
                        AddContractInfosFromQuotes(codeModel);
                    }
                }
                else
                {
                    _codesFailedDic.AddOrUpdate(code, code, (k, oldValue) => code);
                }
                // The raw response is logged on both the success and the empty-list path.
                LogHelper.Quote.LogInfo("GetCodeModelfromWeb : " + json);
                return codeModel;
            }
            catch (Exception ex)
            {
                // Exceptions mark the code failed but do not add to the breaker's error count.
                _codesFailedDic.AddOrUpdate(code, code, (k, oldValue) => code);
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.GetCodeModel", "");
                return codeModel;
            }
        }

        /// <summary>
        /// 将行情加载到的合约信息，存储到基础信息表，用于合约查询  增量更新(自选弹窗)
        /// 若同一份内容不需要相同处理的就重复赋值吧
        /// </summary>
        private void AddContractInfosFromQuotes(CodeModel codeModel)
        {
            // Adds the contract to QuerySupport's list only when no entry has the same Symbol and
            // MarketCode; an existing entry is left as it is.
            var contract = QuerySupport.ConvertCodelModelToContractInfo(codeModel, codeModel.ProductClass);

            var find = QuerySupport.ContractInfosFromQuotes.Find(o => o.Symbol == contract.Symbol && o.MarketCode == contract.MarketCode);
            if (find == null)
            {
                QuerySupport.ContractInfosFromQuotes.Add(contract);
            }
        }

        /// <summary>
        /// 更新code信息获取增量交易时间
        /// </summary>
        /// <returns></returns>
        private async Task<ResultInfo> UpdateCodeDataInfo()
        {
            // Reads the stored time (a missing file throws and yields -2) and requests changes
            // since then. Results: 0 success, -1 empty or unusable response, -104 passed through
            // so DownloadFileAsync runs a full download, -2 exception.
            try
            {
                //获取本地时间
                var time = File.ReadAllText(Path.Combine(FilePath, _versionPath));

                var jsonString = await HttpHelper.HttpGetStringAsync(string.Format(HttpManager.GetReplaceUrl(UrlType.GetCodeUpdate), time, "v2"), "application/x-www-form-urlencoded", 4000, null, null, null);

                // The stored time is left as it was, so the next push still differs from it and
                // retries the sync.
                if (string.IsNullOrEmpty(jsonString)) //网络繁忙  继续请求 防止网络异常，下次推送无法触发
                {
                    return new ResultInfo(-1, "request update code failed");
                }

                ApiResponse<UpdateData> response = JsonHelper.DeserializeObjectByString<ApiResponse<UpdateData>>(jsonString);

                // -104 is checked before the generic failure test, which would otherwise report it
                // as -1.
                if (response != null && response.Code == -104)
                {
                    return new ResultInfo(-104, "-104 no update code : " + jsonString);
                }

                if (response == null || response.Code != 0 || response.Data == null)
                {
                    return new ResultInfo(-1, "no update code : " + jsonString);
                }

                var data = response.Data;
                var dels = data.Del;
                // Deletes are applied before adds, so a code listed in both ends up inserted. Both
                // lists also evict the cache and failed entries, which gives previously failed
                // codes another lookup.
                if (dels != null && dels.Count > 0)
                {
                    CodeDB.DeleteData(dels);
                    DeleteCodeCache(dels);
                }
                var add = data.Add;
                if (add != null && add.Count > 0)
                {
                    CodeDB.InsertData(add, false);
                    DeleteCodeCache(add);
                }

                // The version is written only after the lists are applied; an empty Time keeps the
                // old version, so the same changes are requested again next time.
                if (!string.IsNullOrEmpty(data.Time))
                {
                    SetUpdateTime(data.Time);
                }

                LogHelper.Quote.LogInfo("update codeInfo success, new update time is " + data.Time);
                return new ResultInfo(0, "request update code success");
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.UpdateCodeDataInfo", "");
                return new ResultInfo(-2, "request update code failed");
            }
        }

        /// <summary>
        /// 删除code缓存
        /// </summary>
        private void DeleteCodeCache(List<string> dels)
        {
            // Only entries with exactly two '|'-separated parts evict anything, keyed by the first
            // part: "ABC|x" evicts "ABC", while "ABC" or "A|B|C" are skipped.
            dels.ForEach(o =>
            {
                string[] split = o.Split('|');
                if (split.Length == 2)
                {
                    _codesDic.TryRemove(split[0], out _);
                    _codesFailedDic.TryRemove(split[0], out _);
                }
            });
        }

        //获取本地最后一次更新时间
        private DateTime GetUpdateTime()
        {
            // Returns DateTime.MinValue when no version file exists.
            var updateTime = DateTime.MinValue;
            //获取本地的时间戳  获取当前的时间戳
            var path = Path.Combine(FilePath, "update.txt");
            if (File.Exists(path))
            {
                var res = File.ReadAllText(path);
                // The stored value is read as Unix seconds, as the parameter name says. A
                // non-numeric file throws here.
                updateTime = ConvertTimestampToDateTime(Convert.ToInt64(res));
            }
            return updateTime;
        }

        //设置更新时间
        private void SetUpdateTime(string updatetime)
        {
            // Overwrites the whole file with the server's time text; if the directory is missing,
            // WriteAllText throws to the caller.
            File.WriteAllText(Path.Combine(FilePath, "update.txt"), updatetime);
        }

        /// <summary>
        /// 删除txt，目前使用db不需要再次删除
        /// </summary>
        public void DeleteUpdateTxt()
        {
            // Deletes every .txt in data/code, including update.txt, so the next DownloadFileAsync
            // takes the full-download branch; then the stockname folder is removed recursively. A
            // missing data/code folder returns before the stockname folder is checked.
            try
            {
                if (!Directory.Exists(FilePath))
                {
                    return;
                }
                var files = Directory.GetFiles(FilePath, "*.txt");
                foreach (var item in files)
                {
                    File.Delete(item);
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

        private async Task DownloadFileAsync()
        {
            try
            {
                // The incremental path needs a non-empty update.txt, code.db and the contract
                // table. Otherwise the database and table are ensured and a full download runs.
                // After an incremental attempt, only -104 leads to a full download; other failures
                // wait for the next trigger.
                string updatefile = Path.Combine(FilePath, "update.txt");
                string codedb = Path.Combine(FilePath, "code.db");
                if ((File.Exists(updatefile) && !string.IsNullOrEmpty(File.ReadAllText(updatefile)) && File.Exists(codedb))
                    && CodeDB.IsExistContractDBTable())
                {
                    var result = await UpdateCodeDataInfo();
                    if (result.ErrorNo == -104) //走全量接口
                    {
                        await GetAllCodeInfo();
                    }
                }
                else
                {
                    //检查是否创建DB
                    if (!CodeDB.CheckAndCreateDB())
                    {
                        // When the database cannot be checked or created, the method returns
                        // silently with nothing downloaded.
                        return;
                    }
                    //创建表不存在创建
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
        /// 全量请求
        /// </summary>
        private async Task GetAllCodeInfo()
        {
            // Failures before the temp file is created are thrown rather than caught here, so they
            // reach DownloadFileAsync's catch.
            string jsonString = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.GetTxtUrl), "application/x-www-form-urlencoded", 4000, null, null, null);

            if (string.IsNullOrEmpty(jsonString))
                throw new Exception("requeset codeinfo failed");

            ApiResponse<FlieData> response = JsonHelper.DeserializeObjectByString<ApiResponse<FlieData>>(jsonString);

            if (response?.Code != 0 || response.Data == null)
                throw new Exception("requeset codeinfo failed");

            var filedata = response.Data;
            // The temp file is created before the try so the finally block can always delete it.
            var tempZipPath = Path.GetTempFileName();
            try
            {
                string url = filedata.Url;
                string targetFileName = filedata.FileName;
                var fileByte = await HttpHelper.HttpByteArrayAsync(url, 4000);

                // 将数据写入临时 zip 文件
                using (var fileStream = new FileStream(tempZipPath, FileMode.Create))
                {
                    fileStream.Write(fileByte, 0, fileByte.Length);
                }

                // 打开 zip 文件并解压
                using (ZipArchive archive = ZipFile.OpenRead(tempZipPath))
                {
                    // Takes the first entry with a non-empty Name, skipping directory entries
                    // whose Name is empty; any later files in the archive are ignored.
                    ZipArchiveEntry zipEntry = null;
                    // 遍历 zip 文件中的所有条目
                    foreach (var entry in archive.Entries)
                    {
                        // 避免目录的条目 比如zip中文件下面还有文件
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            zipEntry = entry;
                            break;
                        }

                    }
                    if (zipEntry == null)
                    {
                        throw new Exception("no zip file found in archive");
                    }

                    // Resolves the server-given file name and requires it to stay under FilePath.
                    // Appending the separator stops a sibling such as "data/codeX" from passing as
                    // a prefix of "data/code", and a name like "..\x.txt" resolves outside and
                    // throws.
                    string basePath = Path.GetFullPath(FilePath);
                    string outputPath = Path.GetFullPath(Path.Combine(basePath, targetFileName));
                    string basePrefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
                    if (!outputPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new Exception("invalid target file name: " + targetFileName);
                    }
                    var parentDir = Path.GetDirectoryName(outputPath);

                    //如果父级目录不存在，那么就创建一个目录
                    if (!Directory.Exists(parentDir) && !string.IsNullOrEmpty(parentDir))
                    {
                        // Directory.Exists(null) is false, which is why the null check follows it
                        // before CreateDirectory.
                        Directory.CreateDirectory(parentDir);
                    }
                    // 将 zip 条目解压到指定的本地计算机路径
                    zipEntry.ExtractToFile(outputPath, true);

                    //插入到DB
                    CodeDB.InsertData(ReadTxtFiles(outputPath), true);

                    //更新时间
                    if (!string.IsNullOrEmpty(filedata.UpdateTime))
                    {
                        // The version is written only after the insert, so a failed extract or
                        // insert keeps the old version and the file's absence or staleness
                        // triggers another full download later.
                        SetUpdateTime(filedata.UpdateTime);
                    }
                    LogHelper.Quote.LogInfo("GetAllCodeInfo codeInfo success, new update time is " + filedata.UpdateTime);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "CodeDBManager.GetAllCodeInfo", "");
            }
            finally
            {
                // Errors inside the try are logged and swallowed, so DownloadFileAsync does not
                // see them; the temp zip is deleted in every case.
                File.Delete(tempZipPath);
            }
        }

        private DateTime ConvertTimestampToDateTime(long timestampInSeconds)
        {
            // Reads the value as Unix seconds in UTC; for example 86400 is one day after the
            // epoch.
            return DateTimeOffset.FromUnixTimeSeconds(timestampInSeconds).UtcDateTime;
        }

        private List<string> ReadTxtFiles(string directoryPath)
        {
            // Takes a single file path despite the parameter name; a missing file yields an empty
            // list, which is still passed to InsertData. Each line becomes one element.
            if (!File.Exists(directoryPath))
            {
                return new List<string>();
            }

            var result = new List<string>();
            foreach (var line in File.ReadLines(directoryPath))
            {
                result.Add(line);
            }

            return result;
        }

        public async Task<List<CodeModel>> GetCodeModelByKeyAsync(string key)
        {
            // Runs the key search on the thread pool with the full supported futures and option
            // lists. With debug logging enabled, it measures the query on the shared benchmark
            // stopwatch, starting that stopwatch if needed and never stopping it.
            return await Task.Run(() =>
            {
                #region PerformanceLog

                if (LogHelper.Quote.EnableDebugLog)
                {
                    //开启Benchmark
                    if (!BenchMarkManager.Current.PerformanceStopwatch.IsRunning)
                    {
                        BenchMarkManager.Current.PerformanceStopwatch.Start();
                    }
                    var now = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds;
                    var result = CodeDB.QueryByKey(key, _allSupportedFuturesMarket, _allSupportedOptionMarket);
                    var timespan = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds - now;
                    LogHelper.Quote.PerformanceLog($"CodeDBManager GetCodeModelByKeyCost:{timespan}ms");
                    return result;
                }
                #endregion

                return CodeDB.QueryByKey(key, _allSupportedFuturesMarket, _allSupportedOptionMarket);
            });
        }
    }

    #region 更新model
    /// <summary>
    /// Response envelope: Code 0 means success, and the incremental endpoint uses -104 to request a
    /// full download.
    /// </summary>
    public class ApiResponse<T>
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public T Data { get; set; }

    }

    /// <summary>
    /// Full-download descriptor: Url points to the zip, FileName is the extract target under
    /// FilePath, and UpdateTime becomes the new version text.
    /// </summary>
    public class FlieData
    {
        public string UpdateTime { get; set; }

        public string Url { get; set; }

        public string FileName { get; set; }
    }

    /// <summary>
    /// Incremental change set: Del and Add hold code lines, and Time becomes the new version text.
    /// </summary>
    public class UpdateData
    {
        public string Time { get; set; }

        public List<string> Add { get; set; }

        public List<string> Del { get; set; }
    }


    /// <summary>
    /// 文件推送更新
    /// </summary>
    public class CodePushData
    {
        /// <summary>
        /// Version text that the push handler compares with update.txt.
        /// </summary>
        public string Time { get; set; }
    }

    public class Data
    {
        /// <summary>
        /// Maps the JSON "data" array; GetCodeModelfromWeb uses only its first element.
        /// </summary>
        [JsonPropertyName("data")]
        public List<string> DataList { get; set; }
    }
    #endregion 更新model
}
