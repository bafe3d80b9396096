/*
 * Keeps chart drawing lines in step between local XML files and a cloud service, through one
 * lazily created shared instance. Loading reads the legacy, per-period and cross-period files for
 * a chart. It compares each line's cloud ID and version with cached per-security metadata, then
 * uploads lines that lack an ID or downloads newer ones. Saving rewrites the files and sends new
 * lines right away, while modifications and large deletes wait behind a 500 ms debounce timer.
 * Pushes from other devices remove lines from visible charts or re-download them. Shared state is
 * the cloud ID pool, the ID-to-version map mirrored in an ini file, the metadata cache and the
 * per-page uploading flags.
 */
using Drawing.Abstraction.DrawLineToolInterface;
using Privotec.Core;
using AsyncLock = Privotec.Util.AsyncLock;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.UIControl;
using Privotec.DrawLineTool.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using JsonHelper = Privotec.Util.JsonHelper;

namespace Privotec.DrawLineTool
{
    /// <summary>
    /// One instance serves every chart function. Its queues, caches, ID pool and delay timer are
    /// therefore process-wide, and a change made for one chart of a security can affect other
    /// charts of the same security.
    /// </summary>
    public class DrawlineCloudStorageManager
    {
        /// <summary>
        /// _objLock guards creation of the instance and the folder renaming in RenameDirectory.
        /// _threadAsyncLock serialises metadata downloads in CheckDrawLineMetaData, where a plain
        /// lock cannot be used because the body awaits.
        /// </summary>
        private static readonly object _objLock = new object();
        private static readonly AsyncLock _threadAsyncLock = new AsyncLock();

        /// <summary>
        /// Period value that marks a cross-period line in requests, metadata and pushes, used in
        /// place of the chart's own period. It is also part of the cross-period uploading-flag key.
        /// </summary>
        public const string CROSSPERIOD = "69632";
        /// <summary>
        /// Base name of the cross-period XML file. GetFilePath appends "_" plus the indicator key
        /// when there is one, then ".xml".
        /// </summary>
        private string CROSSFILENAME = "crossperiod";
        /// <summary>
        /// Minimum surplus of IDs requested by DownloadNewLineIDs. DownloadCloudDrawlineAsync also
        /// reuses it as a 100 ms pause between download batches.
        /// </summary>
        public const int IDBATCHSIZE = 100;
        public const int TIMEINTERVAL = 500;
        /// <summary>
        /// Pause in milliseconds before each batch of new-line uploads and before each queued
        /// delete task is started.
        /// </summary>
        private const int REQUESTDELAYTIME = 300;
        /// <summary>
        /// Ini section names that also serve as the base names of the two ini files built in the
        /// constructor.
        /// </summary>
        private const string VERSION = "Version";
        private const string NOTUPLOADLINES = "NotUploadLines";
        private static DrawlineCloudStorageManager _cloudStorageManager;
        /// <summary>
        /// Random per-run identifier stamped on every upload, modify and delete request.
        /// AcceptServerPushData ignores pushes that carry this same value, so a client does not
        /// re-apply its own changes.
        /// </summary>
        private readonly string _deviceID = string.Empty;
        /// <summary>
        /// Maps a cloud ID to the last version known locally. It is filled from the version file
        /// and updated after uploads and downloads. LoadGraphicsFromXml compares it with metadata
        /// versions to decide whether a line must be downloaded.
        /// </summary>
        private ConcurrentDictionary<long, long> _versionDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Debounce timer. Callers stop it, enqueue work and start it again, so the 500 ms
        /// countdown restarts with each enqueue. The pending modifications, metadata refreshes and
        /// delete tasks are then drained together.
        /// </summary>
        private Timer _delayUploadTimer;
        /// <summary>
        /// Cold tasks for large batched deletes. They are created unstarted in DeleteChartDrawlines
        /// and only started by the timer handler.
        /// </summary>
        private ConcurrentQueue<Task> _deleteTasks = new ConcurrentQueue<Task>();
        /// <summary>
        /// Metadata cache keyed by "market_code". A null value means a download was attempted but
        /// gave no usable list, which still counts as present for CheckDrawLineMetaData.
        /// </summary>
        private ConcurrentDictionary<string, List<MetaDataResponseData>> _allLinesMateDataDic = new ConcurrentDictionary<string, List<MetaDataResponseData>>();
        /// <summary>
        /// Pool of cloud IDs fetched in advance. Every pop and push is done under lock on the stack
        /// itself, including the pops inside DrawLineCommon.SetDrawlineNodeValue.
        /// </summary>
        private Stack<long> _newIDs = new Stack<long>();
        /// <summary>
        /// Pending modification requests. UploadModifiedLines merges into an existing request for
        /// the same market and code, so normally each security has one entry.
        /// </summary>
        private ConcurrentBag<ModifiedLinesRequest> _toBeUploadModifyLines = new ConcurrentBag<ModifiedLinesRequest>();
        /// <summary>
        /// "market_code" keys waiting for a metadata refresh. AcceptServerPushData checks for
        /// duplicates before adding.
        /// </summary>
        private ConcurrentBag<string> _toBeDownloadMetaData = new ConcurrentBag<string>();
        private string _versionFile;
        private string _notUploadLinesFile;

        public ConcurrentDictionary<string, List<MetaDataResponseData>> AllLinesMateDataDic
        {
            get { return _allLinesMateDataDic; }
        }

        /// <summary>
        /// Keys are "market_code_period_page" and "market_code_CROSSPERIOD_indicatorKey". A true
        /// value means an upload or delete for that page is in flight, and LoadGraphicsFromFile and
        /// SaveDataToXml then skip cloud sync for that page.
        /// </summary>
        public ConcurrentDictionary<string, bool> UploadingStateDic = new ConcurrentDictionary<string, bool>();

        public string VersionFile
        {
            get { return _versionFile; }
        }
        public string NotUploadLinesFile
        {
            get { return _notUploadLinesFile; }
        }

        /// <summary>
        /// Starts the ID prefetch and the version-file load without waiting for either. Right after
        /// construction the pool and _versionDic may still be empty. The timer is created stopped
        /// and only runs once work is queued.
        /// </summary>
        private DrawlineCloudStorageManager()
        {
            DownloadNewLineIDs(IDBATCHSIZE);
            _deviceID = Guid.NewGuid().ToString();
            _versionFile = DrawLineCommon.DrawLineFolder + "\\" + VERSION + ".ini";
            _notUploadLinesFile = DrawLineCommon.DrawLineFolder + "\\" + NOTUPLOADLINES + ".ini";
            // The version file is read on a background thread, so lookups in _versionDic made
            // immediately afterwards can miss entries that are still loading.
            Task.Run(() =>
            {
                LoadDrawLineVersion();
            });
            _delayUploadTimer = new Timer(TIMEINTERVAL);
            _delayUploadTimer.Elapsed += DelayUploadTimer_Elapsed;
            _delayUploadTimer.Stop();
        }

        /// <summary>
        /// Double-checked locking: the outer null test avoids taking _objLock on every call, and
        /// the inner test stops two threads that both passed the outer test from creating two
        /// instances.
        /// </summary>
        internal static DrawlineCloudStorageManager GetInstance()
        {
            if (_cloudStorageManager == null)
            {
                lock (_objLock)
                {
                    if (_cloudStorageManager == null)
                        _cloudStorageManager = new DrawlineCloudStorageManager();
                }
            }
            return _cloudStorageManager;
        }

        /// <summary>
        /// Entry point for server push text. It starts HandlePushData to update visible charts,
        /// queues a metadata refresh for the security behind the debounce timer, and flags the
        /// chart functions showing that security so they know their metadata changed.
        /// </summary>
        public void AcceptServerPushData(string pushString)
        {
            DateTime startTime = DateTime.Now;
            DrawlinePushDataModel data = JsonHelper.DeserializeObjectByString<DrawlinePushDataModel>(pushString);
            // Pushes are ignored when they fail to parse, are marked OldSync, carry no lines, or
            // come from this client's own _deviceID.
            if (data != null && !data.OldSync && (data.Lines != null && data.Lines.Count > 0) && data.From != _deviceID)
            {
                LogHelper.Quote.LogWhenInnerUser("Accept drawline push，data = " + pushString);
                string key = data.Market + "_" + data.Code;
                string changeID = data.ChangeID;
                // HandlePushData is async void and is not awaited. The metadata refresh below is
                // queued while its downloads may still be running, and HandlePushData removes
                // entries from data.Lines as it matches them.
                HandlePushData(data, changeID, startTime);
                _delayUploadTimer.Stop();
                if (!_toBeDownloadMetaData.Contains(key))
                {
                    _toBeDownloadMetaData.Add(key);
                }
                _delayUploadTimer.Start();
                // Each chart function showing this market and code is flagged, visible or not.
                // HandlePushData, by contrast, only touches visible canvases.
                foreach (var drawlineFunc in DrawlineManager.GetInstance().DrawLineChartFunctions)
                {
                    var drawlineCode = (drawlineFunc.CurrentSecurity.Code).ToString();
                    var drawlineMarket = (drawlineFunc.CurrentSecurity.Market).ToString();
                    
                    if (drawlineMarket == data.Market && drawlineCode == data.Code)
                    {
                        drawlineFunc.MetaDataChanged = true;
                    }
                }               
            }
        }

        /// <summary>
        /// Drains the three queues in a fixed order: modification uploads first, then metadata
        /// downloads, so the refreshed metadata can include the new versions, then delete tasks.
        /// The timer is stopped on entry so a long drain does not start a second overlapping pass.
        /// </summary>
        private async void DelayUploadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _delayUploadTimer.Stop();
            while (true)
            {
                ModifiedLinesRequest modifyLines;
                if (!_toBeUploadModifyLines.TryTake(out modifyLines))
                    break;
                await UploadModifiedLinesAsync(modifyLines);
            }
            while (true)
            {
                string metaDataKey;
                // Keys are split on '_' and only used when exactly two parts result. A code
                // containing an underscore would yield more parts and be skipped.
                if (!_toBeDownloadMetaData.TryTake(out metaDataKey))
                    break;
                string[] data = metaDataKey.Split('_');
                if (data.Length == 2)
                {
                    await DownloadDrawLineMetaData(data[0], data[1]);
                }
            }
            // Each delete task is started after a 300 ms pause. Start is not awaited, so several
            // deletes can still overlap on the server side.
            while (true)
            {
                Task deleteTask;
                if (!_deleteTasks.TryDequeue(out deleteTask))
                    break;
                if (deleteTask != null)
                {
                    await Task.Delay(REQUESTDELAYTIME);
                    deleteTask.Start();
                }
            }
            // Work enqueued during the drain calls Start itself. This final stop only applies when
            // every queue is empty at this moment.
            if (_toBeUploadModifyLines.IsEmpty && _toBeDownloadMetaData.IsEmpty && _deleteTasks.IsEmpty)
            {
                _delayUploadTimer.Stop();
            }
        }

        /// <summary>
        /// Applies a push to each visible chart function of the pushed security. Matched entries
        /// are removed from pushData.Lines as they are handled, so a later chart function with the
        /// same security does not handle them again. The loop ends once nothing is left.
        /// </summary>
        private async void HandlePushData(DrawlinePushDataModel pushData, string changeID, DateTime acceptTime)
        {
            try
            {
                bool handled = false;
                foreach (var drawlineFunc in DrawlineManager.GetInstance().DrawLineChartFunctions)
                {
                    if (!drawlineFunc.CurrentCanvas.IsVisible)
                        continue;

                    // Stops scanning chart functions once every pushed entry has been consumed by
                    // earlier ones.
                    if (pushData.Lines.Count == 0)
                        break;
                    var drawlineCode = (drawlineFunc.CurrentSecurity.Code).ToString();
                    var drawlineMarket = (drawlineFunc.CurrentSecurity.Market).ToString();
                    if (pushData.Market == drawlineMarket && pushData.Code == drawlineCode)
                    {
                        // Clears the undo record, since pushed changes replace local state and
                        // older operations would no longer apply.
                        drawlineFunc.OperationRecord.Clear();
                        handled = true;
                        // period and page identify this chart's file slot. A pushed entry applies
                        // only when its Period and Page match these, with special rules for
                        // cross-period entries.
                        var period = drawlineFunc.GetPeriodID(true);
                        var page = IndicatorKeyHelper.GetInditorID(drawlineFunc.IsCandle(), drawlineFunc.IndicatorKey);
                        // Option 2 means delete. Any other option is treated as an update and
                        // resolved by downloading the listed IDs again.
                        if (pushData.Option == 2)
                        {
                            bool handleDeletePush = false;
                            for (int j = 0; j < pushData.Lines.Count; j++)
                            {
                                bool line_this_period = false;
                                var removePushLine = pushData.Lines[j];
                                // A cross-period entry whose page is one of the two literal page
                                // values matches a chart on either of those pages. Any other
                                // cross-period page, and every normal entry, needs an exact page
                                // match. Normal entries also need the period to match.
                                if (removePushLine.Period == CROSSPERIOD)
                                {
                                    if (removePushLine.Page == "109C8" || removePushLine.Page == "C09C8")
                                    {
                                        if (page == "109C8" || page == "C09C8")
                                        {
                                            line_this_period = true;
                                        }
                                        else
                                        {
                                            if (removePushLine.Page == page)
                                            {
                                                line_this_period = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (removePushLine.Page == page)
                                        {
                                            line_this_period = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (removePushLine.Period == period && removePushLine.Page == page)
                                    {
                                        line_this_period = true;
                                    }
                                }
                                if (line_this_period)
                                {
                                    handleDeletePush = true;
                                    // For each deleted ID the graphic and its history are removed,
                                    // and the local version is forgotten in memory and in the
                                    // version file. A later re-creation with that ID is therefore
                                    // not compared against a stale version.
                                    foreach (var id in removePushLine.IDs)
                                    {
                                        var graphicsNeedRemove = drawlineFunc.GraphicsList.Find(x => x.CloudID == id);
                                        if (graphicsNeedRemove != null)
                                        {
                                            drawlineFunc.GraphicsList.Remove(graphicsNeedRemove);
                                            drawlineFunc.DrawLineHistoryXml.Remove(id);
                                        }
                                        long temp;
                                        _versionDic.TryRemove(id, out temp);
                                        IniFile.SaveIniFile(VERSION, id.ToString(), null, VersionFile);
                                    }
                                    // Removing the current element shifts the rest left. The j--
                                    // keeps the next element from being skipped.
                                    pushData.Lines.Remove(removePushLine);
                                    j--;
                                }
                            }
                            if (handleDeletePush)
                            {
                                // Runs synchronously on the UI thread. It saves with cloud sync
                                // and operation recording off, so the pushed delete is written to
                                // disk and copied to other charts without being sent back to the
                                // server.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                                    drawlineFunc.RefreshDrawing();
                                    SaveDataToXml(drawlineFunc, true, false, false);
                                    drawlineFunc.OperationRecord.Clear();
                                }));
                            }
                        }
                        else
                        {
                            // Update branch: IDs from every matching entry are gathered and
                            // fetched in one DownloadLinesFromCloud call for this chart's period
                            // and page.
                            List<long> downloadLines = new List<long>();
                            for (int i = 0; i < pushData.Lines.Count; i++)
                            {
                                bool line_this_period = false;
                                var needUpdatePushLine = pushData.Lines[i];
                                if (needUpdatePushLine.Period == CROSSPERIOD)
                                {
                                    if (needUpdatePushLine.Page == "109C8" || needUpdatePushLine.Page == "C09C8")
                                    {
                                        if (page == "109C8" || page == "C09C8")
                                        {
                                            line_this_period = true;
                                        }
                                    }
                                    else
                                    {
                                        if (needUpdatePushLine.Page == page)
                                        {
                                            line_this_period = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (needUpdatePushLine.Period == period && needUpdatePushLine.Page == page)
                                    {
                                        line_this_period = true;
                                    }
                                }

                                if (line_this_period)
                                {
                                    downloadLines.AddRange(needUpdatePushLine.IDs);
                                    pushData.Lines.Remove(needUpdatePushLine);
                                    i--;
                                }
                            }
                            // Awaited inside the loop, so charts are updated one after another and
                            // the next chart is only checked after this download has been applied.
                            await DownloadLinesFromCloud(drawlineMarket, drawlineCode, period, page, downloadLines);
                        }
                    }
                }
                // The handling time is reported only when at least one visible chart matched. For
                // example, a push accepted at 10.000 s and finished at 10.250 s reports 250. The
                // report is not awaited.
                if (handled)
                {
                    long time = Convert.ToInt64((DateTime.Now - acceptTime).TotalMilliseconds);
                    ReportSyncHandleTimeAsync(changeID, time);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Accept drawline push data error：" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "HandlePushData", ex, "");
            }
        }

        /// <summary>
        /// Each version-file line is "id=version". For example "12345=7" maps ID 12345 to version
        /// 7. Malformed lines are skipped, and TryAdd keeps the first value read for an ID.
        /// </summary>
        private void LoadDrawLineVersion()
        {
            if (System.IO.File.Exists(VersionFile))
            {
                var lines = System.IO.File.ReadAllLines(VersionFile);
                foreach (var line in lines)
                {
                    var data = line.Split('=');
                    long id, version;
                    if (data.Length > 1 && long.TryParse(data[0], out id) && long.TryParse(data[1], out version))
                    {
                        _versionDic.TryAdd(id, version);
                    }
                }
            }
        }

        /// <summary>
        /// Posts the change ID and the local handling time in milliseconds. The parsed response is
        /// only used for logging by GetResponseJsonData, and failures are logged and reported,
        /// never thrown.
        /// </summary>
        private async Task ReportSyncHandleTimeAsync(string changeID, long time)
        {
            try
            {
                LogHelper.Quote.LogWhenInnerUser($"Report sync handle time, changedID = {changeID}, time = {time}!");
                var postData = new ReportSyncModel() { ChangedID = changeID, ClinetCost = time };
                string postdata = JsonHelper.SerializeObjectByModel(postData);
                var respString = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.POST, "ReportSyncTimeUrl", "application/json", postdata, string.Empty);
                var jobj = DrawlineUtil.GetResponseJsonData(respString, "Report sync handle time Successed!", "Report sync handle time error");
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Get drawline cloud id error:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "ReportSyncHandleTimeAsync", e, "");
            }
        }
        /// <summary>
        /// Fetches count new cloud IDs from the server. Zero or negative counts, a missing payload,
        /// a non-array payload and exceptions all yield an empty list, which DownloadNewLineIDs
        /// treats as failure.
        /// </summary>
        private async Task<List<long>> GetCloudIDAsync(int count)
        {
            if (count > 0)
            {
                try
                {
                    LogHelper.Quote.LogWhenInnerUser($"Get drawline cloud id, count = {count}!");
                    string parameters = $"count={count}";
                    string respString = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.GET, "GetDrawLineCloudIDUrl", "application/x-www-form-urlencoded", string.Empty, parameters);
                    var jobj = DrawlineUtil.GetResponseJsonData(respString, "Get drawline cloud id success!", "Get drawline cloud id error");
                    if (jobj != null)
                    {
                        var jarray = jobj.Value<JArray>();
                        if (jarray != null)
                        {
                            return jarray.ToObject<List<long>>();
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Quote.LogError("Get drawline cloud id error:" + e.ToString());
                    DrawLineToolInit.Instance.UploadException("画线", "GetCloudIDAsync", e, "");
                }

            }
            return new List<long>();
        }
        /// <summary>
        /// Refreshes the cached line metadata for one security. When the method finishes, normally
        /// or through the catch, the key exists in the cache, possibly with a null value.
        /// CheckDrawLineMetaData relies on this to avoid downloading again.
        /// </summary>
        private async Task DownloadDrawLineMetaData(string market, string code)
        {
            string key = market + "_" + code;
            try
            {
                LogHelper.Quote.LogWhenInnerUser("Get drawline cloud meta data, market=" + market + ", code = " + code + "!");
                string parameters = $"market={market}&hq_code={code}&source=1";

                // ConfigureAwait(false) lets the rest run on a pool thread. Only the concurrent
                // dictionary is touched afterwards, not UI objects.
                var respString = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.GET, "GetDrawLineMetaDataUrl", "application/x-www-form-urlencoded", string.Empty, parameters).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(respString))
                {
                    var cloudResponse = JsonHelper.DeserializeObjectByString<CloudMetaDataResponse>(respString);
                    if (cloudResponse != null)
                    {
                        // Code 0 replaces the whole cached list. Code 10001 stores null. Any other
                        // code leaves an existing cached list as it is.
                        if (cloudResponse.Code == 0)
                        {
                            _allLinesMateDataDic[key] = cloudResponse.Data;
                            LogHelper.Quote.LogWhenInnerUser("Get drawline cloud meta data success!");
                        }
                        else if (cloudResponse.Code == 10001)
                        {
                            _allLinesMateDataDic[key] = null;
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Get drawline cloud meta data error! Code = {cloudResponse.Code}");
                        }
                    }
                }
                if (!_allLinesMateDataDic.ContainsKey(key))
                    _allLinesMateDataDic[key] = null;
            }
            catch (Exception e)
            {
                if (!_allLinesMateDataDic.ContainsKey(key))
                    _allLinesMateDataDic[key] = null;
                LogHelper.Quote.LogError("Get drawline cloud meta error:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "DownloadDrawLineMetaData", e, "");
            }
        }
        /// <summary>
        /// Sends new lines to the server and returns a map from cloud ID to the version the server
        /// assigned. An empty line list or an exception returns an empty map, which
        /// UploadNewlinesRequestAsync counts as failure.
        /// </summary>
        private async Task<Dictionary<long, string>> UploadNewLinesToCloudAsync(UploadNewLineRequest upload)
        {
            try
            {
                if (upload.LineList.Count == 0)
                {
                    return new Dictionary<long, string>();
                }
                upload.DeviceID = _deviceID;
                return await DrawlineUtil.GetResponseDrawlineData(JsonHelper.SerializeObjectByModel(upload), OperationType.New);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Upload drawline to cloud error:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "UploadNewLinesToCloudAsync", e, "");
            }
            return new Dictionary<long, string>();
        }

        /// <summary>
        /// Same contract as the new-line upload, but with the modify operation. An empty request
        /// skips the network call and returns an empty map.
        /// </summary>
        private async Task<Dictionary<long, string>> UploadModifiedLinesToCloudAsync(ModifiedLinesRequest lines)
        {
            if (lines.LineList.Count > 0)
            {
                try
                {
                    lines.DeviceID = _deviceID;
                    return await DrawlineUtil.GetResponseDrawlineData(JsonHelper.SerializeObjectByModel(lines), OperationType.Modify);
                }
                catch (Exception e)
                {
                    LogHelper.Quote.LogError("update cloud drawline error:" + e.ToString());
                    DrawLineToolInit.Instance.UploadException("画线", "UploadModifiedLinesToCloudAsync", e, "");
                }
            }
            return new Dictionary<long, string>();
        }

        /// <summary>
        /// Downloads line XML for the given IDs in batches of DrawlineDownloadBatchSize and merges
        /// every successful batch into one response. For example, 250 IDs with a batch size of 100
        /// give 3 requests of 100, 100 and 50. Empty or unparsable batches are skipped.
        /// </summary>
        private async Task<DownloadLinesResponse> DownloadCloudDrawlineAsync(string market, string hqCode, List<long> downloadIDs)
        {
            DownloadLinesResponse downloadLines = new DownloadLinesResponse();
            try
            {
                int skip = 0;
                int take = DrawlineManager.GetInstance().DrawlineDownloadBatchSize;
                int count = (int)Math.Ceiling((double)downloadIDs.Count / take);
                for (int i = 0; i < count; i++)
                {
                    var needItems = downloadIDs.Skip(skip).Take(take).ToList();
                    skip += take;
                    var downloaddata = JsonHelper.SerializeObjectByModel(new DrawlineDownloadRequestModel() { Market = market, Code = hqCode, LineList = needItems });
                    LogHelper.Quote.LogWhenInnerUser("Download cloud drawline xml, data = " + downloaddata);
                    if (!string.IsNullOrEmpty(downloaddata))
                    {
                        var repsondata = await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.POST, "DownloadDrawlineUrl", "application/json", downloaddata, string.Empty);
                        if (!string.IsNullOrEmpty(repsondata))
                        {
                            LogHelper.Quote.LogWhenInnerUser("Download cloud drawline xml success!");
                            var downlaodRespone = JsonHelper.DeserializeObjectByString<DownloadLinesResponse>(repsondata);
                            if (downlaodRespone != null && downlaodRespone.Data != null && downlaodRespone.Data.LineList != null)
                            {
                                // The code, market and security code in the result are taken from
                                // the last successful batch, while the line lists of all batches
                                // are accumulated.
                                downloadLines.Code = downlaodRespone.Code;
                                downloadLines.Data.Market = downlaodRespone.Data.Market;
                                downloadLines.Data.Code = downlaodRespone.Data.Code;
                                downloadLines.Data.LineList.AddRange(downlaodRespone.Data.LineList);
                            }
                        }
                    }
                    // Pauses 100 ms between batches. The value comes from IDBATCHSIZE.
                    await Task.Delay(IDBATCHSIZE);
                }
                return downloadLines;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Download drawline error, market=" + market + ",code = " + hqCode + ", error:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "DownloadCloudDrawlineAsync", e, "");
            }
            return downloadLines;
        }

        /// <summary>
        /// Sends a delete request and returns the boolean in the server payload. An empty request,
        /// or one that serialises to nothing, counts as success without a call. Exceptions return
        /// false.
        /// </summary>
        private async Task<bool> UploadDeleteLinesRequest(DeletelinesReuqest deleteDrawline)
        {
            try
            {
                if (deleteDrawline.Lines.Count == 0)
                {
                    return true;
                }
                deleteDrawline.DeviceID = _deviceID;
                string data = JsonHelper.SerializeObjectByModel(deleteDrawline);
                if (string.IsNullOrEmpty(data))
                {
                    return true;
                }
                foreach (var item in deleteDrawline.Lines)
                {
                    LogHelper.Quote.LogWhenInnerUser($"Upload Delete Drawlines, Period = {item.Period}, Page = {item.Page},Count = {item.IDs.Count}!");
                }
                var jobj = DrawlineUtil.GetResponseJsonData(await DrawlineUtil.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.DELETE, "DeleteDrawlineUrl", "application/json", data, string.Empty).ConfigureAwait(false), "Upload Delete Drawlines Successed!", "Delete cloud drawline error");
                return jobj != null && (bool)jobj;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("delete cloud drawline error:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "UploadDeleteLinesRequest", e, "");
            }
            return false;
        }

        /// <summary>
        /// Writes new server versions into the cached metadata lines for the security. Lines not in
        /// the map keep their version, and nothing happens when the security has no cached list.
        /// </summary>
        private void UpdateDrawlineMetaData(string market, string code, Dictionary<long, string> lineVerisonDic)
        {
            string key = market + "_" + code;
            if (_allLinesMateDataDic.ContainsKey(key) && _allLinesMateDataDic[key] != null)
            {
                var page_List = _allLinesMateDataDic[key];
                foreach (var pageData in page_List)
                {
                    foreach (var line in pageData.LineList)
                    {
                        if (lineVerisonDic.ContainsKey(line.ID))
                        {
                            line.Version = lineVerisonDic[line.ID];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records newly uploaded lines after a successful upload. Each line the server returned a
        /// version for has its not-uploaded mark cleared, its version stored, and its metadata
        /// entry added under the chart's period, or under CROSSPERIOD for cross-period lines.
        /// </summary>
        private void InsertNewLineInToMetaData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, Dictionary<long, string> lineVerisonDic)
        {
            string key = market + "_" + code;
            List<MetaDataLineModel> line_lineList = new List<MetaDataLineModel>();
            List<MetaDataLineModel> cross_lineList = new List<MetaDataLineModel>();
            foreach (var uploadLine in uploadLines)
            {
                MetaDataLineModel metaData = new MetaDataLineModel();
                if (lineVerisonDic.ContainsKey(uploadLine.Key.CloudID))
                {
                    metaData.ID = uploadLine.Key.CloudID;
                    long temp;
                    // Only versions that parse as numbers are recorded. A line with an unparsable
                    // version keeps its cloud ID but gets no metadata entry.
                    if (long.TryParse(lineVerisonDic[uploadLine.Key.CloudID], out temp))
                    {
                        IniFile.SaveIniFile(NOTUPLOADLINES, uploadLine.Key.CloudID.ToString(), null, NotUploadLinesFile);
                        // TryAdd keeps a version already present for this ID, while the ini file
                        // is overwritten with the new value.
                        _versionDic.TryAdd(uploadLine.Key.CloudID, temp);
                        IniFile.SaveIniFile(VERSION, uploadLine.Key.CloudID.ToString(), temp.ToString(), VersionFile);
                        metaData.Version = lineVerisonDic[uploadLine.Key.CloudID];
                        if (uploadLine.Key.IsCrossPeriodLine)
                        {
                            cross_lineList.Add(metaData);
                        }
                        else
                        {
                            line_lineList.Add(metaData);
                        }
                    }
                }
                else
                {
                    // A line the server did not return is reset to -1. The next load or save then
                    // treats it as new and uploads it with a fresh ID.
                    uploadLine.Key.CloudID = -1;
                }
            }

            // When the security is already cached, AddMetaData merges both lists. It ignores empty
            // ones and replaces a null cached list.
            if (_allLinesMateDataDic.ContainsKey(key))
            {
                AddMetaData(key, period, page, line_lineList);
                AddMetaData(key, CROSSPERIOD, page, cross_lineList);
            }
            else
            {
                if (line_lineList.Count > 0)
                {
                    MetaDataResponseData page_data = new MetaDataResponseData();
                    page_data.Period = period;
                    page_data.Page = page;
                    page_data.LineList = new List<MetaDataLineModel>();
                    page_data.LineList.AddRange(line_lineList);
                    _allLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData>() { page_data });
                }
                if (cross_lineList.Count > 0)
                {
                    MetaDataResponseData page_data = new MetaDataResponseData();
                    page_data.Period = CROSSPERIOD;
                    page_data.Page = page;
                    page_data.LineList = new List<MetaDataLineModel>();
                    page_data.LineList.AddRange(cross_lineList);
                    // When a regular page list was just added under this key, TryAdd fails, and
                    // the cross-period lines are appended to that same list through AddMetaData
                    // instead.
                    if (!_allLinesMateDataDic.TryAdd(key, new List<MetaDataResponseData>() { page_data }))
                        AddMetaData(key, CROSSPERIOD, page, cross_lineList);
                }
            }
        }

        /// <summary>
        /// Mirrors a successful delete in the cached metadata. It returns false when the security
        /// is not cached, or as soon as a page or ID is missing. Removals made before that point
        /// stay, and the caller then downloads the metadata again.
        /// </summary>
        private bool DeleteDrawlineMetaData(string market, string code, DeletelinesReuqest deleteLines)
        {
            string key = market + "_" + code;
            if (_allLinesMateDataDic.ContainsKey(key) && _allLinesMateDataDic[key] != null)
            {
                var page_List = _allLinesMateDataDic[key];
                foreach (var item in deleteLines.Lines)
                {
                    var page_Data = page_List.Find(x => x.Page == item.Page && x.Period == item.Period);
                    if (page_Data != null)
                    {
                        foreach (var id in item.IDs)
                        {
                            var metaLine = page_Data.LineList.Find(x => x.ID == id);
                            if (metaLine != null)
                            {
                                page_Data.LineList.Remove(metaLine);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        // A page entry left with no lines is dropped from the security's list.
                        if (page_Data.LineList.Count == 0)
                        {
                            page_List.Remove(page_Data);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends lines to the page entry for period and page, creating the entry, or the whole
        /// list when the cached value is null. The key must already be in the cache, because the
        /// indexer read throws for a missing key. Empty input does nothing.
        /// </summary>
        private void AddMetaData(string key, string period, string page, List<MetaDataLineModel> metaLineList)
        {
            if (metaLineList.Count > 0)
            {
                if (_allLinesMateDataDic[key] != null)
                {
                    var page_data = _allLinesMateDataDic[key].Find(x => x.Period == period && x.Page == page);
                    if (page_data != null)
                    {
                        page_data.LineList.AddRange(metaLineList);
                    }
                    else
                    {
                        page_data = new MetaDataResponseData();
                        page_data.Page = page;
                        page_data.Period = period;
                        page_data.LineList = new List<MetaDataLineModel>();
                        page_data.LineList.AddRange(metaLineList);
                        _allLinesMateDataDic[key].Add(page_data);
                    }
                }
                else
                {
                    _allLinesMateDataDic[key] = new List<MetaDataResponseData>();
                    MetaDataResponseData page_data = new MetaDataResponseData();
                    page_data.Page = page;
                    page_data.Period = period;
                    page_data.LineList = new List<MetaDataLineModel>();
                    page_data.LineList.AddRange(metaLineList);
                    _allLinesMateDataDic[key].Add(page_data);
                }
            }
        }

        /// <summary>
        /// Makes sure the ID pool holds more than count IDs. When it does not, it requests count
        /// minus the pool size plus 100, doubled when below 1000. For example, pool 20 and count 50
        /// gives 130, doubled to 260. Pool 0 and count 1000 gives 1100, not doubled.
        /// </summary>
        private async Task<bool> DownloadNewLineIDs(int count)
        {
            if (_newIDs.Count <= count)
            {
                int getCount = count - _newIDs.Count + IDBATCHSIZE;
                if (getCount < 1000)
                    getCount *= 2;
                var ids = await GetCloudIDAsync(getCount);
                if (ids != null && ids.Count > 0)
                {
                    // Only the pushes are locked, and the size check above is not. Two overlapping
                    // calls can therefore both fetch, which only leaves extra IDs in the pool.
                    lock (_newIDs)
                    {
                        foreach (var item in ids)
                        {
                            _newIDs.Push(item);
                        }
                    }
                    // Returns true when the pool already held more than count IDs, or when any IDs
                    // arrived. It returns false only when a needed fetch brought none.
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns one drawline XML document into graphics for the chart. With cloud sync on, it also
        /// sorts each line into the upload list, the download list, or the discard set (setting
        /// findNeedDeleteLines). Lines not discarded are added to both allGraphics and
        /// func.GraphicsList.
        /// </summary>
        internal void LoadGraphicsFromXml(DrawLineChartFunction func, System.Xml.XmlDocument xmlDoc, bool requiredCloudSync, List<GraphicsBase> allGraphics,
            Dictionary<GraphicsBase, string> needUploadLines, List<long> needDownloadLines, List<MetaDataLineModel> lineMetaDatas, ref bool findNeedDeleteLines)
        {
            if (!xmlDoc.HasChildNodes)
                return;
            var drawlineList = DrawLineCommon.LoadGraphicsFromXml(xmlDoc);
            if (drawlineList == null)
                return;
            // Candle dates and cycle data are read once and used to place every line of the
            // document on the chart's time axis.
            List<DateTime> candleDates = func.GetAllCandleDateTimes(out var idxOffset, out var cycleStart, out var candleCycle);
            foreach (var node in drawlineList)
            {
                if (node is System.Xml.XmlNode xNode)
                {
                    GraphicsBase GraphicsItem = DrawLineCommon.GetDrawLineFromXml(func, xNode, candleDates, idxOffset, cycleStart, candleCycle);
                    if (GraphicsItem != null)
                    {
                        if (requiredCloudSync)
                        {
                            // A line with cloud ID -1 has never been uploaded, so it is queued
                            // with its XML for upload.
                            if (GraphicsItem.CloudID == -1 && needUploadLines != null)
                            {
                                needUploadLines.Add(GraphicsItem, xNode.OuterXml);  //需要上传
                            }
                            else
                            {
                                if (lineMetaDatas != null && lineMetaDatas.Count > 0)
                                {
                                    var lineMetadata = lineMetaDatas.Find(x => x.ID == GraphicsItem.CloudID);
                                    if (lineMetadata != null)
                                    {
                                        long cloudVersion;
                                        // A line stays in needDownloadLines only when the cloud
                                        // version is higher than the local one. For example, local
                                        // 5 and cloud "5" removes it, while cloud "6" keeps it for
                                        // download.
                                        if (needDownloadLines != null && needDownloadLines.Count > 0 && long.TryParse(lineMetadata.Version, out cloudVersion)) //需要下载
                                        {
                                            if (_versionDic.ContainsKey(GraphicsItem.CloudID))
                                            {
                                                if (cloudVersion <= _versionDic[GraphicsItem.CloudID])
                                                {
                                                    needDownloadLines.Remove(GraphicsItem.CloudID);
                                                }
                                            }
                                            else
                                            {
                                                // With no local version known, the local copy is
                                                // accepted as current. Its cloud version is written
                                                // to the version file, but not to _versionDic.
                                                needDownloadLines.Remove(GraphicsItem.CloudID);
                                                IniFile.SaveIniFile(VERSION, lineMetadata.ID.ToString(), lineMetadata.Version, VersionFile);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //上传失败的线删除之后，修改日志无法找到对应的线(走新增)，或者其他原因导致的找不到线（即将删除的线）
                                        string value = IniFile.GetInitKeyValue(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), NotUploadLinesFile);
                                        // A line with a cloud ID but no metadata entry is
                                        // re-uploaded only when the not-uploaded ini marks it "1",
                                        // meaning an earlier upload failed. Any other line is
                                        // treated as deleted in the cloud and left out.
                                        if (!string.IsNullOrEmpty(value) && value == "1")
                                        {
                                            if (needUploadLines != null)
                                            {
                                                needUploadLines.Add(GraphicsItem, xNode.OuterXml);  //需要上传
                                                IniFile.SaveIniFile(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), null, NotUploadLinesFile);
                                            }
                                        }
                                        else
                                        {
                                            findNeedDeleteLines = true;
                                            // The continue skips adding the graphic to the chart.
                                            // The caller then rewrites the file without it.
                                            continue;  //要删除 废弃线
                                        }
                                    }
                                }
                                else
                                {
                                    //上传失败的线删除之后，修改日志无法找到对应的线(走新增)，或者其他原因导致的找不到线（即将删除的线）
                                    string value = IniFile.GetInitKeyValue(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), NotUploadLinesFile);
                                    if (!string.IsNullOrEmpty(value) && value == "1")
                                    {
                                        if (needUploadLines != null)
                                        {
                                            needUploadLines.Add(GraphicsItem, xNode.OuterXml);  //需要上传
                                            IniFile.SaveIniFile(NOTUPLOADLINES, GraphicsItem.CloudID.ToString(), null, NotUploadLinesFile);
                                        }
                                    }
                                    else
                                    {
                                        findNeedDeleteLines = true;
                                        continue;  //要删除 废弃线
                                    }
                                }
                            }
                        }
                        // Lines with a cloud ID also seed the chart's XML history stack with their
                        // current XML.
                        allGraphics.Add(GraphicsItem);
                        func.GraphicsList.Add(GraphicsItem);
                        if (GraphicsItem.CloudID != -1)
                        {
                            func.AddDrawLineXmlToStack(GraphicsItem.CloudID, xNode.OuterXml); //记录历史xml
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the graphics of one kind to fileName: cross-period lines when isCrossPeriodLine
        /// is true, regular lines otherwise. Lines without point data are left out. It also
        /// collects new and modified lines for the cloud and records at most one undo operation per
        /// save.
        /// </summary>
        private void SaveGraphicsToXmlFile(DrawLineChartFunction func, List<GraphicsBase> graphicsList, string fileName, bool isCrossPeriodLine, Dictionary<GraphicsBase, string> newLines, Dictionary<GraphicsBase, string> modifiedLines, bool enableCloudSync, bool recordOperate)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", ""));
            System.Xml.XmlElement xmlRoot = xmlDoc.CreateElement("DrawLineData");
            xmlDoc.AppendChild(xmlRoot);
            HashSet<long> cloudNew = new HashSet<long>();
            HashSet<long> cloudUpdate = new HashSet<long>();
            foreach (GraphicsBase GraphicsItem in graphicsList)
            {
                if (GraphicsItem != null)
                {
                    // Only lines whose cross-period flag equals isCrossPeriodLine pass this
                    // filter, so exactly one of the two SetDrawlineNodeValue branches below runs
                    // for each line.
                    if ((isCrossPeriodLine && !GraphicsItem.IsCrossPeriodLine) || (!isCrossPeriodLine && GraphicsItem.IsCrossPeriodLine))
                        continue;
                    if (GraphicsItem.XmlPointData.Count > 0)
                    {
                        System.Xml.XmlElement xmlElementDrawLine = xmlDoc.CreateElement(DrawlineConfigNames.DrawLine);
                        xmlRoot.AppendChild(xmlElementDrawLine);
                        bool result = false;
                        if (isCrossPeriodLine && GraphicsItem.IsCrossPeriodLine)
                        {
                            // SetDrawlineNodeValue receives the ID pool, so the call runs under
                            // the pool's lock. A true result is treated below as a newly written
                            // line.
                            lock (_newIDs)
                                result = DrawLineCommon.SetDrawlineNodeValue(xmlDoc, xmlElementDrawLine, GraphicsItem, _newIDs);
                        }
                        if(!isCrossPeriodLine && !GraphicsItem.IsCrossPeriodLine)
                        {
                            lock (_newIDs)
                                result = DrawLineCommon.SetDrawlineNodeValue(xmlDoc, xmlElementDrawLine, GraphicsItem, _newIDs);
                        }
                        if (result && recordOperate && func != null)
                        {
                            func.AddDrawLineXmlToStack(GraphicsItem.CloudID, xmlElementDrawLine.OuterXml); //记录历史xml
                            cloudNew.Add(GraphicsItem.CloudID);
                        }
                        // A new line goes to newLines only when sync is on. Otherwise a modified
                        // line goes to modifiedLines and its Modified flag is cleared, so the same
                        // change is not reported on the next save.
                        if (enableCloudSync && result && newLines != null)
                            newLines[GraphicsItem] = xmlElementDrawLine.OuterXml;
                        else if (GraphicsItem.Modified)
                        {
                            if (enableCloudSync && modifiedLines != null)
                                modifiedLines[GraphicsItem] = xmlElementDrawLine.OuterXml;
                            GraphicsItem.Modified = false;
                            if (recordOperate && func != null)
                            {
                                func.UpdateDrawLineHistoryXml(GraphicsItem.CloudID, xmlElementDrawLine.OuterXml);
                                cloudUpdate.Add(GraphicsItem.CloudID);
                            }
                        }
                    }
                }
            }
            // When new lines exist, only the New operation is recorded for this save, and any
            // modifications in the same save are not recorded as a separate operation.
            if (cloudNew.Count > 0 && func != null)
            {
                func.AddDrawlineOperation(cloudNew, OperationType.New);
            }
            else if (cloudUpdate.Count > 0 && func != null)
            {
                func.AddDrawlineOperation(cloudUpdate, OperationType.Modify);
            }
            xmlDoc.Save(fileName);
        }

        /// <summary>
        /// Moves a folder named after security.ToString() to "market_code". When both exist, the
        /// old one is deleted with its contents. The new path is returned even when the folder does
        /// not exist, unless creation was requested.
        /// </summary>
        private string RenameDirectory(Security security, bool needCreateNewFolder)
        {
            lock (_objLock)
            {
                string oldFolder = DrawLineCommon.DrawLineFolder + "\\" + security.ToString();
                string newFolder = DrawLineCommon.DrawLineFolder + "\\" + security.Market.ToString() + "_" + security.Code.ToString();
                if (System.IO.Directory.Exists(oldFolder))
                {
                    if (!System.IO.Directory.Exists(newFolder))
                    {
                        System.IO.Directory.Move(oldFolder, newFolder);
                    }
                    else
                    {
                        System.IO.Directory.Delete(oldFolder, true);
                    }
                }
                else
                {
                    if (needCreateNewFolder && !System.IO.Directory.Exists(newFolder))
                    {
                        System.IO.Directory.CreateDirectory(newFolder);
                    }
                }
                return newFolder;
            }
        }

        /// <summary>
        /// Builds the three paths of a chart in its security folder: the current file named after
        /// the period ID, the legacy file named from a fixed value or the candle period, and the
        /// cross-period file. Each gets "_" plus the indicator key when one is set. For example,
        /// key "K" gives "crossperiod_K.xml", and no key gives "crossperiod.xml".
        /// </summary>
        private void GetFilePath(DrawLineChartFunction func, bool needCreateNewFolder, out string oldFullPath, out string fullPath, out string crossPeriodfullPath)
        {
            string dataFolder = RenameDirectory(func.CurrentSecurity, needCreateNewFolder);
            var periodId = func.GetPeriodID(false);
            var dataperiodID = !func.IsCandle() ? "8192_109c8" : func.DataProvider.CandleDataCollection.KlinePeriod.GetRealId().ToString() + "_C09C8";
            string crossFileName = this.CROSSFILENAME;
            if (!string.IsNullOrEmpty(func.IndicatorKey))
            {
                periodId = periodId + "_" + func.IndicatorKey + ".xml";
                dataperiodID = dataperiodID + "_" + func.IndicatorKey + ".xml";
                crossFileName = crossFileName + "_" + func.IndicatorKey + ".xml";
            }
            else
            {
                periodId += ".xml";
                dataperiodID += ".xml";
                crossFileName += ".xml";
            }
            fullPath = dataFolder + "\\" + periodId;
            oldFullPath = dataFolder + "\\" + dataperiodID;
            crossPeriodfullPath = dataFolder + "\\" + crossFileName;
        }

        /// <summary>
        /// Downloads the given line IDs and applies them on the UI thread. Dispatcher.Invoke is
        /// synchronous, so the lines are in the chart before this method's task completes. A
        /// non-zero response code is only logged.
        /// </summary>
        private async Task DownloadLinesFromCloud(string market, string code, string period, string page, List<long> downloadLines)
        {
            if (downloadLines.Count == 0)
                return;

            try
            {
                var drawlineDownload = await DownloadCloudDrawlineAsync(market, code, downloadLines);
                if (drawlineDownload != null)
                {
                    if (drawlineDownload.Code == 0)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            InsertDownloadLinesToChartFunction(period, page, drawlineDownload.Data);
                        }));
                    }
                    else
                    {
                        LogHelper.Quote.LogWarn($"Download drawline data error! Code = {drawlineDownload.Code}");
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Download drawline data error! Exception:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "DownloadLinesFromCloud", e, "");
            }
        }

        /// <summary>
        /// Puts downloaded lines into the first visible chart function whose market, code, page and
        /// period all match, then stops. Other charts receive the lines through the save with
        /// updateOtherChartFunction set.
        /// </summary>
        private void InsertDownloadLinesToChartFunction(string period, string page, DownloadLineResponseData downloadLines)
        {
            if (downloadLines.LineList.Count == 0)
                return;
            if (string.IsNullOrEmpty(page))
                return;
            List<string> versionContent = new List<string>();
            foreach (DrawLineChartFunction func in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (!func.CurrentCanvas.IsVisible)
                    continue;
                var drawlineCode = (func.CurrentSecurity.Code).ToString();
                var drawlineMarket = (func.CurrentSecurity.Market).ToString();
                var result = func.GetPeriodID(true);
                var currentpage = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                if (downloadLines.Market == drawlineMarket && downloadLines.Code == drawlineCode && currentpage == page && period == result)
                {
                    var candleDates = func.GetAllCandleDateTimes(out var idxOffset, out var cycleStart, out var candleCycle);
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    foreach (var item in downloadLines.LineList)
                    {
                        // The same XmlDocument is reused, and LoadXml replaces its content for
                        // each line. Invalid XML throws out of this method.
                        xmlDoc.LoadXml(item.LineXmlData);
                        if (xmlDoc.HasChildNodes && xmlDoc.FirstChild != null)
                        {
                            var drawLine = DrawLineCommon.GetDrawLineFromXml(func, xmlDoc.FirstChild, candleDates, idxOffset, cycleStart, candleCycle);
                            if (drawLine != null)
                            {
                                // A downloaded line replaces any graphic with the same cloud ID,
                                // and its history is reset to the downloaded XML. Undo therefore
                                // cannot step back to the replaced local version.
                                var preDrawLine = func.GraphicsList.Find(x => x.CloudID == item.ID);
                                if (preDrawLine != null)
                                {
                                    func.GraphicsList.Remove(preDrawLine);
                                }
                                drawLine.CloudID = item.ID;
                                func.GraphicsList.Add(drawLine);
                                if (func.DrawLineHistoryXml.ContainsKey(item.ID))
                                {
                                    func.DrawLineHistoryXml[item.ID].Clear();
                                    func.DrawLineHistoryXml[item.ID].Push(item.LineXmlData);
                                }
                                else
                                {
                                    func.AddDrawLineXmlToStack(item.ID, item.LineXmlData);
                                }
                                long version;
                                // Versions that parse are stored in memory and gathered as
                                // "id=version" lines, which are appended to the version file once
                                // after the loop.
                                if (long.TryParse(item.Version, out version))
                                {
                                    _versionDic[item.ID] = version;
                                    versionContent.Add($"{item.ID}={version}");
                                }
                            }
                        }
                    }
                    // The save runs with cloud sync and recording off, so the downloaded lines are
                    // written locally and copied to other charts without being uploaded again.
                    func.OperationRecord.Clear();
                    func.RefreshDrawing();
                    SaveDataToXml(func, true, false, false);
                    DrawlineHoverToolBarWindow.GetInstance()?.HideToolBar();
                    break;
                }
            }
            if (versionContent.Count > 0)
            {
                System.IO.File.AppendAllLines(VersionFile, versionContent);
            }
        }

        /// <summary>
        /// Uploads lines lacking a cloud confirmation for one chart page. It needs an ID pool
        /// larger than the number of lines, and it stops silently when that cannot be fetched.
        /// needSave makes it rewrite the chart files afterwards so the assigned IDs reach disk.
        /// </summary>
        private async Task UploadNewLines(List<GraphicsBase> graphicsList, string oldFullPath, string fullPath, string crossPeriodfullPath, string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines, bool needSave)
        {
            if (uploadLines.Count == 0 || string.IsNullOrEmpty(page))
                return;
            if (!await DownloadNewLineIDs(uploadLines.Count))
                return;
            bool uploadSuccess = false;
            // Up to DrawlineRequestBatchSize lines go in one request. More are split into batches,
            // each preceded by a 300 ms pause. For example, 250 lines with a batch size of 100
            // make 3 requests.
            if (uploadLines.Count < DrawlineManager.GetInstance().DrawlineRequestBatchSize + 1)
            {
                uploadSuccess = await UploadNewlinesRequestAsync(market, code, period, page, uploadLines);
            }
            else
            {
                int skip = 0;
                int take = DrawlineManager.GetInstance().DrawlineRequestBatchSize;
                int count = (int)Math.Ceiling((double)uploadLines.Count / take);
                for (int i = 0; i < count; i++)
                {
                    var groups = uploadLines.Skip(skip).Take(take).ToDictionary(x => x.Key, x => x.Value);
                    skip += take;
                    await Task.Delay(REQUESTDELAYTIME);
                    if (await UploadNewlinesRequestAsync(market, code, period, page, groups))
                    {
                        // A single successful batch is enough to count the whole upload as
                        // successful and trigger the file rewrite.
                        uploadSuccess = true;
                    }
                }
            }

            if (uploadSuccess)
            {
                if (needSave)
                {
                    // The legacy file is removed and both current files are written from the same
                    // graphics list on the UI thread. This persists the IDs popped for the
                    // uploaded lines without recording operations or syncing again.
                    if (System.IO.File.Exists(oldFullPath))
                    {
                        System.IO.File.Delete(oldFullPath);
                    }
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SaveGraphicsToXmlFile(null, graphicsList, fullPath, false, null, null, false, false);
                        SaveGraphicsToXmlFile(null, graphicsList, crossPeriodfullPath, true, null, null, false, false);
                    }));
                }
            }
        }

        /// <summary>
        /// Builds one upload request for the given lines, taking an ID from the pool for each line
        /// still at -1. It returns true and updates the metadata when the server returned any
        /// versions.
        /// </summary>
        private async Task<bool> UploadNewlinesRequestAsync(string market, string code, string period, string page, Dictionary<GraphicsBase, string> uploadLines)
        {
            UploadNewLineRequest lineRequest = new UploadNewLineRequest();
            lineRequest.Market = market;
            lineRequest.Code = code;
            lineRequest.LineList = new List<UploadLineMode>();
            foreach (var upload in uploadLines)
            {
                UploadLineMode uploadData = new UploadLineMode();
                if (upload.Key.CloudID == -1)
                {
                    lock (_newIDs)
                    {
                        if (_newIDs.Count > 0)
                        {
                            upload.Key.CloudID = _newIDs.Pop();
                        }
                        else
                        {
                            // With the pool empty, the line is left out of this request and keeps
                            // -1, so a later load or save tries it again.
                            continue;
                        }
                    }
                }
                uploadData.ID = upload.Key.CloudID;
                if (upload.Key.IsCrossPeriodLine)
                    uploadData.Period = CROSSPERIOD;
                else
                    uploadData.Period = period;
                uploadData.Page = page;
                uploadData.LineType = upload.Key.ID;
                uploadData.Source = 1;
                uploadData.LineXmlData = upload.Value;
                lineRequest.LineList.Add(uploadData);
            }
            var cloudVersion = await UploadNewLinesToCloudAsync(lineRequest);
            // On failure every line of the batch is marked "1" in the not-uploaded ini.
            // LoadGraphicsFromXml then uploads these lines again instead of discarding them as
            // lines missing from the cloud.
            if (cloudVersion == null || cloudVersion.Count == 0)
            {
                foreach (var upload in uploadLines)
                {
                    IniFile.SaveIniFile(NOTUPLOADLINES, upload.Key.CloudID.ToString(), "1", NotUploadLinesFile);
                }
                return false;
            }
            else
            {
                InsertNewLineInToMetaData(market, code, period, page, uploadLines, cloudVersion);
                return true;
            }
        }

        /// <summary>
        /// Queues modifications for the debounced upload. For a security already queued, entries
        /// with the same cloud ID are replaced, so only the latest XML of each line is sent. The
        /// timer is stopped while the queue changes and restarted afterwards.
        /// </summary>
        private void UploadModifiedLines(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            if (modifiedLines.Count == 0 || string.IsNullOrEmpty(page))
                return;
            var modifiedQueue = GetModifiedUploadData(market, code, period, page, modifiedLines);
            if (modifiedQueue.LineList.Count == 0)
                return;
            _delayUploadTimer.Stop();
            bool exist = false;
            // Lists inside queued requests are changed in place. The timer is stopped first so the
            // handler is not draining while this runs.
            foreach (var upload in _toBeUploadModifyLines)
            {
                if (upload.Market == modifiedQueue.Market && upload.Code == modifiedQueue.Code)
                {
                    exist = true;
                    foreach (var line in modifiedQueue.LineList)
                    {
                        var curmodifyline = upload.LineList.Find(x => x.ID == line.ID);
                        if (curmodifyline != null)
                        {
                            upload.LineList.Remove(curmodifyline);
                        }
                        upload.LineList.Add(line);
                    }
                }
            }
            if (!exist)
            {
                _toBeUploadModifyLines.Add(modifiedQueue);
            }
            _delayUploadTimer.Start();
        }

        /// <summary>
        /// Sends one queued modification request. Every returned version that parses updates memory
        /// and the version file, and the cached metadata for the security is then updated.
        /// Exceptions are logged and reported, not rethrown.
        /// </summary>
        private async Task UploadModifiedLinesAsync(ModifiedLinesRequest lines)
        {
            try
            {
                var cloudVersion = await UploadModifiedLinesToCloudAsync(lines);
                if (cloudVersion.Count > 0)
                {
                    //数据merge
                    foreach (var item in cloudVersion)
                    {
                        long localVersion;
                        if (long.TryParse(cloudVersion[item.Key], out localVersion))
                        {
                            _versionDic[item.Key] = localVersion;
                            IniFile.SaveIniFile(VERSION, item.Key.ToString(), localVersion.ToString(), VersionFile);
                        }
                        else
                        {
                            LogHelper.Quote.LogError($"Modified line ID And version miss match, ID={item.Key}!");
                        }
                    }
                    UpdateDrawlineMetaData(lines.Market, lines.Code, cloudVersion);
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("Upload modified lines error:" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "UploadModifiedLinesAsync", e, "");
            }
        }

        /// <summary>
        /// Converts modified graphics into modify entries, with CROSSPERIOD as period for
        /// cross-period lines. Lines still at -1 are skipped, because they have never reached the
        /// cloud and go through the new-line upload instead.
        /// </summary>
        private ModifiedLinesRequest GetModifiedUploadData(string market, string code, string period, string page, Dictionary<GraphicsBase, string> modifiedLines)
        {
            ModifiedLinesRequest modified = new ModifiedLinesRequest();
            modified.Market = market;
            modified.Code = code;
            modified.LineList = new List<ModifiedRequestData>();
            foreach (var modifiedLine in modifiedLines)
            {
                string linePeriod = period;
                if (modifiedLine.Key.IsCrossPeriodLine)
                    linePeriod = CROSSPERIOD;
                if (modifiedLine.Key.CloudID != -1)
                {
                    var modified_Data = GetModifiedOneData(modifiedLine.Key.CloudID, linePeriod, page, modifiedLine.Key.ID, modifiedLine.Value);
                    if (modified_Data != null)
                    {
                        modified.LineList.Add(modified_Data);
                    }
                    else
                    {
                        modifiedLine.Key.Modified = true;
                    }
                }
            }
            return modified;
        }

        /// <summary>
        /// Builds one modify entry. The version is the last one known locally, or "-1" when the ID
        /// has no recorded version.
        /// </summary>
        public ModifiedRequestData GetModifiedOneData(long id, string period, string page, int lineType, string xml)
        {
            ModifiedRequestData modified_Data = new ModifiedRequestData();
            modified_Data.ID = id;
            modified_Data.Period = period;
            modified_Data.Page = page;
            modified_Data.LineType = lineType;
            if (_versionDic.ContainsKey(id))
            {
                modified_Data.Version = _versionDic[id].ToString();
            }
            else
            {
                modified_Data.Version = "-1";
            }
            modified_Data.LineXmlData = xml;
            return modified_Data;
        }

        /// <summary>
        /// Runs a delete request and then reconciles the metadata cache. Small deletes are applied
        /// to the cache directly and fall back to a download when that fails. The last batch always
        /// re-downloads, and it clears the uploading flags whether or not the delete succeeded.
        /// </summary>
        private async Task UploadDeleteLinesAsync(DeletelinesReuqest deleteLines, string securityKey, string securityCrossKey, bool largeData, bool lastBatch)
        {
            bool result = await UploadDeleteLinesRequest(deleteLines).ConfigureAwait(false);
            if (result)
            {
                //数据merge
                if (!largeData)
                {
                    if (!DeleteDrawlineMetaData(deleteLines.Market, deleteLines.Code, deleteLines))
                    {
                        await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                    }
                }              
                if(lastBatch)
                {
                    await DownloadDrawLineMetaData(deleteLines.Market, deleteLines.Code).ConfigureAwait(false);
                }
            }
            // Flags are only cleared when a security key was passed. The cross key is cleared
            // together with it and is assumed to be set whenever securityKey is.
            if (lastBatch && !string.IsNullOrEmpty(securityKey))
            {
                UploadingStateDic[securityKey] = false;
                UploadingStateDic[securityCrossKey] = false;
            }
        }
        /// <summary>
        /// Downloads metadata for a security unless the cache already has an entry, null included.
        /// The second check under the async lock keeps two callers from downloading the same
        /// security at the same time.
        /// </summary>
        internal async Task CheckDrawLineMetaData(string market, string code)
        {
            string key = market + "_" + code;
            if (!_allLinesMateDataDic.ContainsKey(key))
            {
                using (await _threadAsyncLock.LockAsync())
                {
                    if (!_allLinesMateDataDic.ContainsKey(key))
                    {
                        await DownloadDrawLineMetaData(market, code).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a chart's graphics from its files. It loads the legacy and current files, then
        /// the cross-period file, and rewrites any file that contained discarded lines. With sync
        /// on it then starts a background upload of new lines or, when there are none, a background
        /// download of newer ones.
        /// </summary>
        internal void LoadGraphicsFromFile(DrawLineChartFunction func, bool requiredCloudSync)
        {
            try
            {
                if (func.CurrentSecurity == null || func.DataProvider == null) return;
                func.GraphicsList.Clear();
                func.OperationRecord.Clear();
                func.DrawLineHistoryXml.Clear();
                GetFilePath(func, false, out string oldFullPath, out string fullPath, out string crossPeriodfullPath);
                var needUploadLines = new Dictionary<GraphicsBase, string>(); //new add  
                var needDownloadLines = new List<long>();  
                List<GraphicsBase> allGraphics = new List<GraphicsBase>();
                List<MetaDataLineModel> lineMetaDatas = new List<MetaDataLineModel>();
                var indictorKey = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                var market = (func.CurrentSecurity.Market).ToString();
                var code = (func.CurrentSecurity.Code).ToString();
                var period = func.GetPeriodID(true);
                bool findNeedDeleteLines = false;//发现需要移除的线
                var securityKey = market + "_" + code + "_" + period + "_" + indictorKey;
                // The cross key is built from func.IndicatorKey, not from the page ID used in
                // securityKey. SaveDataToXml builds it the same way, and those keys must stay
                // equal for the flags to match.
                var securityCrossKey = market + "_" + code + "_" + CROSSPERIOD + "_" + func.IndicatorKey;
                // Sync is turned off when there is no page ID or when an upload for this page or
                // its cross-period page is in flight, so a second upload of the same lines is not
                // started.
                if (string.IsNullOrEmpty(indictorKey) || (UploadingStateDic.ContainsKey(securityKey) && UploadingStateDic[securityKey]) || (UploadingStateDic.ContainsKey(securityCrossKey) && UploadingStateDic[securityCrossKey]))
                {
                    requiredCloudSync = false;
                }
                var key = market + "_" + code;
                // Metadata for this chart's own period and page seeds both lists. Every listed ID
                // starts as a download candidate and is removed by LoadGraphicsFromXml when the
                // local copy is current.
                if (requiredCloudSync && _allLinesMateDataDic.ContainsKey(key) && _allLinesMateDataDic[key] != null)
                {
                    var pageMeta = _allLinesMateDataDic[key].Find(x => x.Period == period && x.Page == indictorKey);
                    if (pageMeta != null && pageMeta.LineList.Count > 0)
                    {
                        foreach (var item in pageMeta.LineList)
                        {
                            needDownloadLines.Add(item.ID);
                            lineMetaDatas.Add(item);
                        }
                    }
                }

                if (System.IO.File.Exists(oldFullPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(oldFullPath);
                    LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                }

                if (System.IO.File.Exists(fullPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(fullPath);
                    LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                }
                // When a discarded line was found, the legacy file is deleted and the regular
                // lines are written back to the current file. The flag is then reset, so the
                // cross-period rewrite below depends only on discards found in the cross-period
                // file.
                if (findNeedDeleteLines)
                {
                    //hack 如果遇上要删除的线,则重新保存xml
                    if (System.IO.File.Exists(oldFullPath))
                    {
                        System.IO.File.Delete(oldFullPath);
                    }
                    SaveGraphicsToXmlFile(null, allGraphics, fullPath, false, null, null, false, false);
                    findNeedDeleteLines = false;
                }
                if (requiredCloudSync && _allLinesMateDataDic.ContainsKey(key) && _allLinesMateDataDic[key] != null)
                {
                    // A deputy chart takes the cross-period metadata of its own page. Other charts
                    // take the cross-period metadata of both literal page values.
                    if (func.IsDeputyChart)
                    {
                        var pageMeta = _allLinesMateDataDic[key].Find(x => x.Period == CROSSPERIOD && x.Page == indictorKey);
                        if (pageMeta != null && pageMeta.LineList.Count > 0)
                        {
                            foreach (var item in pageMeta.LineList)
                            {
                                needDownloadLines.Add(item.ID);
                                lineMetaDatas.Add(item);
                            }
                        }
                    }
                    else
                    {
                        var pageMetas = _allLinesMateDataDic[key].FindAll(x => x.Period == CROSSPERIOD && (x.Page == "109C8" || x.Page == "C09C8"));
                        foreach (var cp in pageMetas)
                        {
                            if (cp.LineList.Count > 0)
                            {
                                foreach (var item in cp.LineList)
                                {
                                    needDownloadLines.Add(item.ID);
                                    lineMetaDatas.Add(item);
                                }
                            }
                        }
                    }
                }
                if (System.IO.File.Exists(crossPeriodfullPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(crossPeriodfullPath);
                    LoadGraphicsFromXml(func, xmlDoc, requiredCloudSync, allGraphics, needUploadLines, needDownloadLines, lineMetaDatas, ref findNeedDeleteLines);
                }
                // allGraphics holds every line loaded so far, but SaveGraphicsToXmlFile writes
                // only the cross-period ones to this file.
                if (findNeedDeleteLines)
                {
                    SaveGraphicsToXmlFile(null, allGraphics, crossPeriodfullPath, true, null, null, false, false);
                }
                func.SetCrossPeriodLineVisible();
                if (!requiredCloudSync)
                    return;
                // Both flags are set before the task starts, so loads and saves that run during
                // the upload skip sync for these pages until the task clears them.
                if (needUploadLines.Count > 0)
                {
                    UploadingStateDic[securityKey] = true;
                    UploadingStateDic[securityCrossKey] = true;
                    Task.Run(async () =>
                    {
                        await UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, indictorKey, needUploadLines, true);
                        UploadingStateDic[securityKey] = false;
                        UploadingStateDic[securityCrossKey] = false;
                    });
                }

                // Downloads are skipped while there is anything to upload. This avoids overwriting
                // lines that are about to receive new IDs.
                if (needDownloadLines.Count > 0 && needUploadLines.Count == 0)
                {
                    Task.Run(() =>
                    {
                        DownloadLinesFromCloud(market, code, period, indictorKey, needDownloadLines);
                    });
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("加载画线文件出错，错误：" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "LoadGraphicsFromFile", e, "");
            }
        }

        /// <summary>
        /// Writes a chart's graphics to its current and cross-period files and deletes the legacy
        /// file. It optionally copies the lines to other charts. With sync on, it starts uploading
        /// new lines in the background and queues modifications. Internal callers that apply cloud
        /// data pass false for sync and recording.
        /// </summary>
        internal void SaveDataToXml(DrawLineChartFunction func, bool updateOtherChartFunction, bool requiredCloudSync = true, bool recordOperate = true)
        {
            try
            {
                GetFilePath(func, true, out string oldFullPath, out string fullPath, out string crossPeriodfullPath);
                List<GraphicsBase> allGraphics = new List<GraphicsBase>();
                // A copy of the list is taken because the background upload and the UI-thread
                // rewrite iterate it later, while the chart's own list may change.
                for (int i = 0; i < func.GraphicsList.Count; i++)
                {
                    allGraphics.Add(func.GraphicsList[i]);
                }
                var market = (func.CurrentSecurity.Market).ToString();
                var code = (func.CurrentSecurity.Code).ToString();
                var period = func.GetPeriodID(true);
                var indictorKey = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
                var securityKey = market + "_" + code + "_" + period + "_" + indictorKey;
                var securityCrossKey = market + "_" + code + "_" + CROSSPERIOD + "_" + func.IndicatorKey;
                if (string.IsNullOrEmpty(indictorKey) || (UploadingStateDic.ContainsKey(securityKey) && UploadingStateDic[securityKey]) || (UploadingStateDic.ContainsKey(securityCrossKey) && UploadingStateDic[securityCrossKey]))
                {
                    requiredCloudSync = false;
                }
                Dictionary<GraphicsBase, string> newLines = new Dictionary<GraphicsBase, string>();
                Dictionary<GraphicsBase, string> modifiedLines = new Dictionary<GraphicsBase, string>();
                // The regular file is written before the cross-period file, and both fill the same
                // newLines and modifiedLines maps that are uploaded below.
                SaveGraphicsToXmlFile(func, allGraphics, fullPath, false, newLines, modifiedLines, requiredCloudSync, recordOperate);
                SaveGraphicsToXmlFile(func, allGraphics, crossPeriodfullPath, true, newLines, modifiedLines, requiredCloudSync, recordOperate);
                if (System.IO.File.Exists(oldFullPath))
                {
                    System.IO.File.Delete(oldFullPath);
                }
                if (updateOtherChartFunction)
                {
                    DrawlineManager.GetInstance().UpdateOtherChartLines(func);
                }
                if (requiredCloudSync)
                {
                    Task.Run(() =>
                    {
                        // The task is not awaited, and UploadNewLines is called with needSave
                        // false, so the files just written are not rewritten after the upload.
                        UploadNewLines(allGraphics, oldFullPath, fullPath, crossPeriodfullPath, market, code, period, indictorKey, newLines, false);
                    });
                    UploadModifiedLines(market, code, period, indictorKey, modifiedLines);
                }

            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("画线保存到xml配置中出错，错误：" + e.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "SaveDataToXml", e, "");
            }
        }

        /// <summary>
        /// Removes graphics from their charts and sends one delete request. The request covers only
        /// the first security met in removeGraphics, and charts of other securities are skipped.
        /// largeData with lastBatch splits a big delete into queued batches, and only the last
        /// batch saves the files, refreshes metadata and clears the uploading flags.
        /// </summary>
        public void DeleteChartDrawlines(Dictionary<DrawLineChartFunction, List<GraphicsBase>> removeGraphics, string securityKey, string securityCrossKey, bool updateOtherChartFunction, bool largeData, bool lastBatch)
        {
            DeletelinesReuqest deleteLine = new DeletelinesReuqest();
            deleteLine.Lines = new List<DeleteRequestData>();
            foreach (var item in removeGraphics)
            {
                var code = item.Key.CurrentSecurity.Code.ToString();
                var market = item.Key.CurrentSecurity.Market.ToString();
                var period = item.Key.GetPeriodID(true);
                var indictorKey = IndicatorKeyHelper.GetInditorID(item.Key.IsCandle(), item.Key.IndicatorKey);
                if (string.IsNullOrEmpty(deleteLine.Market) || string.IsNullOrEmpty(deleteLine.Code))
                {
                    deleteLine.Market = market;
                    deleteLine.Code = code;
                }               
                if (deleteLine.Market != market || deleteLine.Code != code)
                    continue;
                List<long> deleteIDs = new List<long>();
                List<long> deleteCrossPeriodIDs = new List<long>();
                foreach (var line in item.Value)
                {
                    // Removing a line also drops any queued modification for its cloud ID, so the
                    // debounced upload does not send a change for a line that is being deleted.
                    item.Key.GraphicsList.Remove(line);
                    ModifiedLinesRequest modifiedLine = null;
                    foreach (var request in _toBeUploadModifyLines)
                    {
                        if (request.Market == market && request.Code == code)
                        {
                            modifiedLine = request;
                            break;
                        }
                    }
                    // Lines still at -1 were never uploaded, so they are only removed locally and
                    // add nothing to the request.
                    if (line.CloudID != -1)
                    {
                        if (line.IsCrossPeriodLine)
                        {
                            deleteCrossPeriodIDs.Add(line.CloudID);
                        }
                        else
                        {
                            deleteIDs.Add(line.CloudID);
                        }
                        if (modifiedLine != null && modifiedLine.LineList.Count > 0)
                        {
                            var deleteData = modifiedLine.LineList.Find(x => x.ID == line.CloudID);
                            if (deleteData != null)
                            {
                                modifiedLine.LineList.Remove(deleteData);
                            }
                        }
                    }
                }
                // Without a page ID the removed lines are deleted locally only. Cross-period and
                // regular IDs go in separate entries because their periods differ.
                if (!string.IsNullOrEmpty(indictorKey))
                {
                    if (deleteCrossPeriodIDs.Count > 0)
                    {
                        deleteLine.Lines.Add(new DeleteRequestData() { Period = CROSSPERIOD, Page = indictorKey, IDs = deleteCrossPeriodIDs });
                    }
                    if (deleteIDs.Count > 0)
                    {
                        deleteLine.Lines.Add(new DeleteRequestData() { Period = period, Page = indictorKey, IDs = deleteIDs });
                    }
                }
                // The non-short-circuit "|" still reads as "not large, or the last batch". Small
                // deletes save each chart right away, while large deletes save only on the final
                // batch.
                if (!largeData | lastBatch)
                {
                    item.Key.RefreshDrawing();
                    SaveDataToXml(item.Key, updateOtherChartFunction, false, false);
                }
            }
            // When nothing needs deleting in the cloud, the uploading flags are cleared here,
            // because no UploadDeleteLinesAsync will run to clear them.
            if (deleteLine.Lines.Count == 0)
            {
                if (!string.IsNullOrEmpty(securityKey))
                {
                    UploadingStateDic[securityKey] = false;
                    UploadingStateDic[securityCrossKey] = false;
                }
                return;
            }
            // Large deletes are queued as unstarted tasks behind the debounce timer. The timer
            // handler starts them 300 ms apart, which spaces out the requests of many batches.
            if (largeData)
            {
                _delayUploadTimer.Stop();
                Task t = new Task(async () =>
                {
                    await UploadDeleteLinesAsync(deleteLine, securityKey, securityCrossKey, largeData, lastBatch);
                });
                _deleteTasks.Enqueue(t);
                _delayUploadTimer.Start();
            }
            else
            {
                // Small deletes start at once on a pool thread, and nothing waits for them to
                // finish.
                Task.Run(() =>
                {
                    UploadDeleteLinesAsync(deleteLine, securityKey, securityCrossKey, largeData, lastBatch);
                });
            }
        }
    }
}
