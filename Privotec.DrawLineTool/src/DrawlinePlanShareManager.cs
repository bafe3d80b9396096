/*
 * Tracks which drawing plan each market, code and period uses, and moves plan drawings between the
 * server, local XML files and the chart functions. The applied share ID is stored per period in an
 * INI file inside the security's drawing folder, and an ID of -1 means the user's own local
 * drawings. Applying a plan does one of two things for each visible matching chart function. If
 * the plan was already downloaded, the chart loads its XML file. Otherwise the plan is downloaded,
 * its lines are split by page into one XML file per page, and the matching visible charts are
 * reloaded on the UI thread. SharedPlanIsDownload is the in-memory record that decides whether a
 * download is needed.
 */
using Privotec.Core;
using Privotec.DrawLineTool.Model.DrawLineShareModel;
using Privotec.DrawLineTool.MVVM;
using Privotec.DrawLineTool.Util;
using Drawing.Abstraction.DrawLineToolInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using JsonHelper = Privotec.Util.JsonHelper;

namespace Privotec.DrawLineTool
{
    /// <summary>
    /// Single shared instance obtained through GetInstance; the constructor is private, so no other
    /// instances are created outside this class.
    /// </summary>
    public class DrawlinePlanShareManager
    {
        private static object _locker = new object();
        /// <summary>
        /// Created lazily by GetInstance and stays null until the first call.
        /// </summary>
        private static DrawlinePlanShareManager _planShareManager = null;

        /// <summary>
        /// Share ID meaning the user's own local drawings rather than a downloaded plan; it is
        /// compared both as a number and, via ToString, as the text "-1".
        /// </summary>
        public const long LOCALPLANID = -1;
        public const string LOCAL = "Local";
        public const string XML = "xml";
        public const string IMAGETYPE = "png";
        public const string DRAWLINESHARE = "画线分享";
        /// <summary>
        /// INI file kept in each security folder; it records the applied share ID per period under
        /// the section below.
        /// </summary>
        private const string SHAREPLANCONFIG = "PlanConfig.ini";
        private const string SHAREPLANSECTION = "AppliedSharedID";

        public const string VIEWDETAIL = "正文";
        public const string LOCALPLANTITLE = "我的画线";

        /// <summary>
        /// 记录某个分享的是否已下载
        /// </summary>
        public Dictionary<long, bool> SharedPlanIsDownload { get; set; } = new Dictionary<long, bool>();

        private DrawlinePlanShareManager()
        {
        }

        internal static DrawlinePlanShareManager GetInstance()
        {
            // Checked outside the lock so later calls skip locking, and again inside it so two
            // threads racing on the first call create only one instance.
            if (_planShareManager == null)
            {
                lock (_locker)
                {
                    if (_planShareManager == null)
                    {
                        _planShareManager = new DrawlinePlanShareManager();
                    }
                }
            }
            return _planShareManager;
        }

        /// <summary>
        /// 获取分享计划的本地缓存文件路径
        /// </summary>
        public string GetSharedPlanFilePath(string market, string code, string periodID, string page, string shareID, string extension)
        {
            // Local drawings use one file per period, while shared plans add share ID and page so
            // each indicator page has its own file. Example: market 1, code 600000, period 5, page
            // p1, share 42 and extension xml give DrawLineFolder\1_600000\42_5_p1.xml, while share
            // -1 gives DrawLineFolder\1_600000\5.xml.
            if (shareID == LOCALPLANID.ToString())
            {
                //本地画线
                return DrawLineCommon.DrawLineFolder + "\\" + market + "_" + code + "\\" + periodID + "." + extension;
            }
            else
            {
                return DrawLineCommon.DrawLineFolder + "\\" + market + "_" + code + "\\" + shareID + "_" + periodID + "_" + page + "." + extension;
            }
        }

        /// <summary>
        /// 获取分享计划的本地缓存文件名称
        /// </summary>
        public string GetSharedPlanFileName(string periodID, string page, string shareID, string extension)
        {
            // Same naming as GetSharedPlanFilePath without the folder part, so the two must change
            // together.
            if (shareID == LOCALPLANID.ToString())
            {
                //本地画线
                return periodID + "." + extension;
            }
            else
            {
                return shareID + "_" + periodID + "_" + page + "." + extension;
            }
        }

        /// <summary>
        /// 获取股票的本地用户程序路径
        /// </summary>
        public string GetSecurityFolderPath(string market, string code)
        {
            return DrawLineCommon.DrawLineFolder + "\\" + market + "_" + code;
        }

        /// <summary>
        /// 分享计划配置信息，按周期进行配置
        /// </summary>
        public long GetAppliedPlanShareID(string market, string code, string periodID)
        {
            // The INI file sits in the same security folder as the plan files, and each period is
            // its own key.
            string shareConfigFilePath = DrawLineCommon.DrawLineFolder + "\\" + market + "_" + code + "\\" + SHAREPLANCONFIG;
            string shareID = IniFile.GetInitKeyValue(SHAREPLANSECTION, periodID + "", shareConfigFilePath);
            // Any value that does not parse as a long, including an empty one, falls back to
            // LOCALPLANID, so a period with no saved choice shows local drawings.
            if (!long.TryParse(shareID, out long result))
            {
                return LOCALPLANID;
            }
            return result;
        }

        /// <summary>
        /// 保存当前品种分享计划已生效的ID
        /// </summary>
        public void SaveAppliedPlanSharedID(string market, string code, string periodID, string sharedID)
        {
            string shareConfigFilePath = DrawLineCommon.DrawLineFolder + "\\" + market + "_" + code + "\\" + SHAREPLANCONFIG;
            // Overwrites the period's entry with the ID as text; GetAppliedPlanShareID reads it
            // back.
            IniFile.SaveIniFile(SHAREPLANSECTION, periodID + "", sharedID, shareConfigFilePath);
        }

        /// <summary>
        /// 读取分享计划使用的画线
        /// </summary>
        public void LoadSharedGraphics(DrawLineChartFunction func)
        {
            // Without a security or data provider there is nothing to build the file path from, so
            // the current graphics are left untouched.
            if (func.CurrentSecurity == null || func.DataProvider == null)
            {
                return;
            }
            // Graphics, operation records and history are cleared before loading so the plan's
            // drawings do not mix with what was shown before.
            func.GraphicsList.Clear();
            func.OperationRecord.Clear();//清空操作记录
            func.DrawLineHistoryXml.Clear();//清空画线历史记录

            // The page ID depends on whether the chart is a candle chart and on its indicator key,
            // and it selects which per-page file of the plan is read.
            string pageID = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
            string planFilePath = GetSharedPlanFilePath(func.CurrentSecurity.Market.ToString(), func.CurrentSecurity.Code.ToString(), func.GetPeriodID(true), pageID, func.AppliedPlanShareID.ToString(), XML);
            LoadSharedGraphicsFromFile(func, planFilePath);
        }

        /// <summary>
        /// 从服务端下载分享计划并应用于当前股票画线工具
        /// </summary>
        public async Task DownloadPlanDrawlineAsync(long shareID)
        {
            try
            {
                // GET request carrying the share ID as a share_id parameter, sent to the endpoint
                // passed by the name DownloadSharedPlanDrawlineUrl.
                string requestData = string.Format("share_id={0}", shareID);
                string result = await DrawlineUtil.DrawlineHttpCommonRequestAsync(global::Drawing.Abstraction.DrawLineToolInterface.IDrawLineHttpHelper.HttpMethod.GET, "DownloadSharedPlanDrawlineUrl", "application/json", string.Empty, requestData);
                // An empty response, failed deserialization or a non-zero Code each end the method
                // without marking the plan downloaded, so a later load tries again.
                if (string.IsNullOrEmpty(result))
                {
                    return;
                }
                DownloadSharedDrawlineResponseModel downloadModel = JsonHelper.DeserializeObjectByString<DownloadSharedDrawlineResponseModel>(result);
                if (downloadModel == null)
                {
                    return;
                }
                if (downloadModel.Code != 0)
                {
                    LogHelper.Quote.LogError(string.Format("Download shared drawline data error! Code = {0}", downloadModel.Code));
                    return;
                }
                // Marked downloaded before the files are written; if saving then fails, the flag
                // stays true, and later loads find no file and show an empty chart.
                SharedPlanIsDownload[shareID] = true;
                List<string> pages = SaveDrawLineXml(downloadModel.Data.ShareID, downloadModel.Data.Market, downloadModel.Data.Code, downloadModel.Data.Period, downloadModel.Data.LineList);
                // Pages is null when saving threw and empty when the plan had no lines; in both
                // cases no chart is refreshed.
                if (pages != null && pages.Count > 0)
                {
                    // Chart functions are UI objects, so the refresh is marshalled to the WPF
                    // dispatcher and finishes synchronously before the success log.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        LoadSharedDrawline(downloadModel.Data.ShareID, downloadModel.Data.Market, downloadModel.Data.Code, downloadModel.Data.Period, pages);
                    });
                    LogHelper.Quote.LogWhenInnerUser("Download shared drawline data success!");
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the try is logged and reported rather than rethrown, so
                // callers awaiting this method never see it.
                LogHelper.Quote.LogError("Download shared drawline data error!url=DownloadSharedPlanDrawlineUrl, exception:" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "DrawlineShare", ex, "");
            }
        }

        /// <summary>
        /// 保存分享的画线计划到本地
        /// </summary>
        private List<string> SaveDrawLineXml(long sharedID, string sharedMarket, string sharedCode, string sharedPeriod, List<DownloadSharedLineModel> allLines)
        {
            try
            {
                //<pageID,list<DownloadSharedLineModel>>
                Dictionary<string, List<DownloadSharedLineModel>> allPages = new Dictionary<string, List<DownloadSharedLineModel>>();
                // Groups lines by page key, keeping server order within each page.
                foreach (var tmp in allLines)
                {
                    if (allPages.ContainsKey(tmp.Page))
                    {
                        allPages[tmp.Page].Add(tmp);
                    }
                    else
                    {
                        allPages.Add(tmp.Page, new List<DownloadSharedLineModel> { tmp });
                    }
                }
                foreach (var page in allPages)
                {
                    // Each page gets its own document with a DrawLineData root, the element that
                    // LoadSharedGraphicsFromFile later selects.
                    XmlDocument planDoc = new XmlDocument();
                    XmlDeclaration dec = planDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    planDoc.AppendChild(dec);
                    XmlElement xeRoot = planDoc.CreateElement("DrawLineData");
                    planDoc.AppendChild(xeRoot);
                    if (page.Value.Count == 0)
                    {
                        continue;
                    }
                    foreach (DownloadSharedLineModel tmp in page.Value)
                    {
                        // Each line's XmlData is parsed by assigning it, without CRLF pairs, as
                        // the InnerXml of a wrapper element. Only its first child is moved under
                        // the root, so further sibling elements in the same string are dropped.
                        XmlElement drawline = planDoc.CreateElement(DrawlineConfigNames.DrawLine);
                        drawline.InnerXml = tmp.XmlData.Replace("\r\n", "");
                        if (drawline.FirstChild != null)
                        {
                            xeRoot.AppendChild(drawline.FirstChild);
                        }
                    }
                    // The path is built from the shared plan's own market, code and period, not
                    // from any chart's current state.
                    string path = GetSharedPlanFilePath(sharedMarket, sharedCode, sharedPeriod, page.Key, sharedID.ToString(), XML);
                    // Page keys come from the server and become part of the file name, so a path
                    // that resolves outside the drawing folder, for example one containing ..\, is
                    // logged and skipped instead of written.
                    if (!IsInDrawLineFolder(path))
                    {
                        LogHelper.Quote.LogError("Save shared drawline data to xml error! invalid file path:" + path);
                        continue;
                    }
                    planDoc.Save(path);
                }
                // Returns every page key, including pages skipped for an invalid path;
                // LoadSharedDrawline uses this list to decide which charts reload from file.
                return allPages.Keys.ToList();
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Save shared drawline data to xml error! exception:" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "DrawlineShare", ex, "");
                // Null tells the caller that nothing should be reloaded.
                return null;
            }
        }

        /// <summary>
        /// 判断文件路径是否位于画线目录内
        /// </summary>
        private static bool IsInDrawLineFolder(string path)
        {
            // Both paths are normalized with GetFullPath, and the base gets a trailing separator
            // so a sibling folder whose name merely starts with the same text does not match. The
            // comparison ignores case.
            string baseFolder = System.IO.Path.GetFullPath(DrawLineCommon.DrawLineFolder + "\\");
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 应用分享计划(刷新当前股票所有可见的画线工具)
        /// </summary>
        private void LoadSharedDrawline(long sharedID, string sharedMarket, string sharedCode, string sharedPeriod, List<string> pages)
        {
            // Only visible charts showing the same market, code and period as the shared plan are
            // switched to it.
            foreach (DrawLineChartFunction function in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (function.CurrentCanvas.IsVisible)
                {
                    string currentMarket = function.CurrentSecurity.Market.ToString();
                    string currentCode = function.CurrentSecurity.Code.ToString();
                    string currentPeriodID = function.GetPeriodID(true);
                    string pageID = IndicatorKeyHelper.GetInditorID(function.IsCandle(), function.IndicatorKey);
                    if (sharedMarket == currentMarket && sharedCode == currentCode && currentPeriodID == sharedPeriod)
                    {
                        function.AppliedPlanShareID = sharedID;
                        function.GraphicsList.Clear();
                        // Charts whose page had lines reload from the newly saved file; the others
                        // keep an empty graphics list and just redraw.
                        if (pages.Contains(pageID))
                        {
                            function.StartLoadDrawlineDataAsync();
                        }
                        else
                        {
                            function.RefreshDrawing();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 工具切换时更新正在订阅的计划
        /// </summary>
        internal async Task UpdateSubscibedPlan(string marketId, string stockCode, string period, long oldShareId, long newShareId)
        {
            // Only the first chart still showing the old plan for this security and period is
            // moved to the new ID.
            bool isApplied = false;
            foreach (DrawLineChartFunction function in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                string currentMarket = function.CurrentSecurity.Market.ToString();
                string currentCode = function.CurrentSecurity.Code.ToString();
                string currentPeriodID = function.GetPeriodID(true);
                if (currentMarket == marketId && currentCode == stockCode && currentPeriodID == period && function.AppliedPlanShareID == oldShareId)
                {
                    function.AppliedPlanShareID = newShareId;
                    isApplied = true;
                    break;
                }
            }
            // The old plan's file is deleted whether or not any chart was using it.
            PlanManagerVM.GetInstance().DeletePlanFile(oldShareId);
            if (isApplied)
            {
                // ApplyDrawlinePlan then saves the new ID to the INI file and loads or downloads
                // it for all matching visible charts.
                await ApplyDrawlinePlan(newShareId, marketId, stockCode, period);
            }
        }

        /// <summary>
        /// 从文件中加载某分享计划的画线
        /// </summary>
        private void LoadSharedGraphicsFromFile(DrawLineChartFunction func, string planFilePath)
        {
            try
            {
                // A plan not yet marked downloaded is fetched instead, and the download refreshes
                // matching charts when it finishes. That call is not awaited, so this method
                // returns first and the download's errors are handled inside
                // DownloadPlanDrawlineAsync.
                if (SharedPlanIsDownload.ContainsKey(func.AppliedPlanShareID) && SharedPlanIsDownload[func.AppliedPlanShareID])
                {
                    if (System.IO.File.Exists(planFilePath))
                    {
                        func.GraphicsList.Clear();
                        XmlDocument planDoc = new XmlDocument();
                        planDoc.Load(planFilePath);
                        XmlNode xeRoot = planDoc.SelectSingleNode("DrawLineData");
                        // A file with no root or no drawings still triggers a redraw so that the
                        // cleared graphics list is shown.
                        if (xeRoot == null || !xeRoot.HasChildNodes || xeRoot.ChildNodes.Count == 0)
                        {
                            func.RefreshDrawing();
                            return;
                        }
                        XmlNodeList draws = xeRoot.ChildNodes;
                        if (draws == null)
                            return;
                        // Candle times, spacing and left edge are computed once and passed for
                        // every node, so all drawings are placed against the same time axis.
                        List<DateTime> allDateTimes = func.GetAllCandleDateTimes(out double eachTimeSpan, out DateTime leftDateTime, out int leftIndex);
                        foreach (var obj in draws)
                        {
                            XmlNode node = obj as XmlNode;
                            if (node != null)
                            {
                                var drawline = DrawLineCommon.GetDrawLineFromXml(func, node, allDateTimes, eachTimeSpan, leftDateTime, leftIndex);
                                // Nodes that GetDrawLineFromXml cannot turn into a drawing are
                                // skipped.
                                if (drawline != null)
                                {
                                    func.GraphicsList.Add(drawline);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A downloaded plan with no file for this page, such as a page the plan
                        // had no lines for, shows an empty chart.
                        func.GraphicsList.Clear();
                    }
                    func.RefreshDrawing();
                }
                else
                {
                    DownloadPlanDrawlineAsync(func.AppliedPlanShareID);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("Load Other Plan Shared Drawline error：" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "LoadPlanDrawLine", ex, "");
            }
        }

        /// <summary>
        /// 应用分享计划（对stockModel）
        /// </summary>
        public async Task ApplyDrawlinePlan(long appliedID, string currentMarket, string currentCode, string currentPeriodID)
        {
            // The choice is saved first, so it persists even when a download is still needed.
            SaveAppliedPlanSharedID(currentMarket, currentCode, currentPeriodID, appliedID.ToString());

            bool needDownload = false;
            foreach (DrawLineChartFunction function in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (function.CurrentCanvas.IsVisible)
                {
                    string marketId = function.CurrentSecurity.Market.ToString();
                    string securityCode = function.CurrentSecurity.Code.ToString();
                    string periodId = function.GetPeriodID(true);
                    if (marketId == currentMarket && securityCode == currentCode && periodId == currentPeriodID)
                    {
                        string pageID = IndicatorKeyHelper.GetInditorID(function.IsCandle(), function.IndicatorKey);
                        string sharedFilePath = GetSharedPlanFilePath(marketId, securityCode, periodId, pageID, appliedID.ToString(), XML);
                        function.AppliedPlanShareID = appliedID;
                        // ID -1 loads the user's local drawings through the chart's normal load.
                        if (appliedID == LOCALPLANID)
                        {
                            await function.StartLoadDrawlineDataAsync();
                        }
                        else if (SharedPlanIsDownload.ContainsKey(appliedID) && SharedPlanIsDownload[appliedID])
                        {
                            // For a downloaded plan, an existing page file is loaded, and a
                            // missing one leaves the chart empty.
                            if (System.IO.File.Exists(sharedFilePath))
                            {
                                await function.StartLoadDrawlineDataAsync();
                            }
                            else
                            {
                                function.GraphicsList.Clear();
                                function.RefreshDrawing();
                            }
                        }
                        else
                        {
                            // One chart needing the plan is enough: the loop stops, and the
                            // download then sets the ID on and refreshes every matching visible
                            // chart through LoadSharedDrawline.
                            needDownload = true;
                            break;
                        }
                    }
                }
            }
            if (needDownload)
            {
                await DownloadPlanDrawlineAsync(appliedID);
            }
        }
    }
}
