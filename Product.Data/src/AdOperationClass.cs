/*
 * Fetches operation slots for four slot types from a backend endpoint, keeps the single
 * highest-priority current entry per type, and serves them by type. InitOperation must finish
 * before GetAdOperation or GetLoginBoxImageUrl return anything, since both read state it fills.
 * While parsing, entries that are switched to fatigue and reported fatigued are skipped, and their
 * ids are collected per type in _fatigueDegreeDic. HandleAdOperation then makes one second request
 * carrying those ids for the types still lacking a result. A LoginBox result also downloads its
 * image to users/login-operation with the image's extension, and that local path is what
 * GetLoginBoxImageUrl returns.
 */
using Privotec.Core.Protocols;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace Product.Data
{
    public class AdOperationClass : IAdOperationService
    {
        #region 常量/字段

        /// <summary>
        /// 最大查询返回条数
        /// </summary>
        private const int MAX_RETURN_COUNT = 5;
        /// <summary>
        /// 超时时间 2s
        /// </summary>
        private const int TIMEOUT = 2000;
        /// <summary>
        /// 字典：与AdOperationType对应，如果查询某种AdOperationType时, 返回的匹配那种AdOperationType的AdOperation已经达到疲劳值，
        /// 则将id存到List中，用于后面的业务查询，过滤掉已经疲劳的AdOperation
        /// </summary>
        private Dictionary<AdOperationType, List<int>> _fatigueDegreeDic = new Dictionary<AdOperationType, List<int>>();

        /// <summary>
        /// 接口返回解析完，符合条件的所有运营位数据
        /// </summary>
        private List<AdOperationModel> _adOperationList = new List<AdOperationModel>();

        /// <summary>
        /// 下载的登录页图片地址
        /// </summary>
        private string _loginOperationFilePath;
        #endregion
        #region 构造函数
        public AdOperationClass()
        {
        }
        #endregion

        #region IAdOperationService

        public async Task InitOperation()
        {
            // Replaces the whole list, so results from an earlier call are discarded.
            _adOperationList = await HandleAdOperation();
        }

        public AdOperationInfo GetAdOperation(AdOperationType adType)
        {
            AdOperationInfo info = null;
            // HandleAdOperation leaves at most one entry per type, so Find picks that one.
            AdOperationModel operationModel = _adOperationList.Find(r => r.OperationType == adType);
            if (operationModel != null)
            {
                info = new AdOperationInfo()
                {
                    Id = operationModel.id,
                    Content = operationModel.content,
                    OpenType = operationModel.link == null ? 0 : operationModel.link.openType,
                    LinkUrl = operationModel.link?.url,
                    ImageUrl = operationModel.material?.imgurl
                };
            }
            return info;
        }

        public string GetLoginBoxImageUrl()
        {
            // File.Exists is false for a null path, so before any successful download this logs
            // and returns null.
            if (File.Exists(_loginOperationFilePath))
            {
                return _loginOperationFilePath;
            }
            LogHelper.Quote.LogError("login operation image does not exist:" + _loginOperationFilePath);
            return null;
        }
        #endregion

        #region 核心业务逻辑
        private async Task<List<AdOperationModel>> HandleAdOperation(string jsonStr = null)
        {
            List<AdOperationType> adTypes = new List<AdOperationType>()
            {
                AdOperationType.TrayList,
                AdOperationType.Login,
                AdOperationType.LoginBox,
                AdOperationType.InvestClass
            };
            string[] fullVersion = ApplicationHelper.GetExeVersion().Split('.');
            string versionStr = $"{fullVersion[0].PadLeft(2, '0')}.{fullVersion[1].PadLeft(2, '0')}.{fullVersion[2].PadLeft(3, '0')}.{fullVersion[3].PadLeft(2, '0')}";
            if (string.IsNullOrEmpty(jsonStr))
            {
                //请求后台接口
                string adTypeStr = "adtype=" + string.Join<AdOperationType>(",", adTypes);
                // The template is formatted with the padded version, then fixed size and the type
                // list are appended, e.g. "adtype=TrayList,Login,LoginBox,InvestClass" using the
                // enum names.
                jsonStr = await HttpHelper.HttpGetStringAsync(string.Format(HttpManager.GetReplaceUrl(UrlType.AdOperation), versionStr) + "&width=1080&height=1920&" + adTypeStr, "application/x-www-form-urlencoded", TIMEOUT).ConfigureAwait(false);
            }
            //1、查询结果逐条解析
            List<AdOperationModel> adsResult = await ParseAdOperationList(jsonStr, adTypes);

            //如果结果有疲劳值不符合条件的，带上已疲劳的id再查询一次
            if (_fatigueDegreeDic.Any())
            {
                // Only types whose fatigue ids survived the first parse are requested again.
                string adTypeStr = "adtype=" + string.Join<AdOperationType>(",", _fatigueDegreeDic.Keys);
                List<int> fatigueList = new List<int>();
                foreach (var item in _fatigueDegreeDic)
                {
                    fatigueList.AddRange(item.Value);
                }
                // Ids of all types are flattened into one list, e.g. Login→[3,7] and TrayList→[9]
                // give "fatiguedegree=3,7,9".
                string fatigueStr = "fatiguedegree=" + string.Join<int>(",", fatigueList);
                string url = $"{string.Format(HttpManager.GetReplaceUrl(UrlType.AdOperation), versionStr)}&width=1080&height=1920&{adTypeStr}&{fatigueStr}";
                //请求后台接口
                string jsonStr1 = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", TIMEOUT).ConfigureAwait(false);
                // This parse can record new fatigue ids, but no third request is made.
                List<AdOperationModel> adsResult1 = await ParseAdOperationList(jsonStr1, _fatigueDegreeDic.Keys.ToList());
                adsResult.AddRange(adsResult1);
            }
            return adsResult;
        }

        private async Task<List<AdOperationModel>> ParseAdOperationList(string jsonStr, List<AdOperationType> adTypes)
        {
            List<AdOperationModel> adList = new List<AdOperationModel>();

            try
            {
                if (string.IsNullOrEmpty(jsonStr))
                {
                    return adList;
                }
                JsonObject jo = JsonHelper.GetJObjectByString(jsonStr);
                // A missing status_code throws on ToString, which the catch below turns into an
                // empty list.
                if (jo == null || string.IsNullOrEmpty(jo["status_code"].ToString()) || jo["status_code"].ToString() != "0")
                {
                    return adList;
                }
                JsonNode data = jo["data"];
                // Holds the LoginBox download so the image path is set before the list is
                // returned.
                Task task = null;
                //在返回的结果中，根据业务查询条件解析成对应类型的AdOperationModel，加入List
                foreach (AdOperationType temp in adTypes)
                {
                    AdOperationModel item = ParseAdOperation(data, temp);
                    if (item != null)
                    {
                        adList.Add(item);
                        if (item.OperationType == AdOperationType.LoginBox)
                        {
                            task = DownLoadLoginImageAsync(item);
                        }
                    }
                }
                if (task != null && !task.IsCompleted)
                {
                    await task;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
            return adList;
        }

        private AdOperationModel ParseAdOperation(JsonNode jNode, AdOperationType adType)
        {
            AdOperationModel model = null;

            try
            {
                // The data object is keyed by the enum name of each type.
                JsonNode dataNode = jNode[adType.ToString()];
                if (dataNode == null)
                {
                    return model;
                }

                // Each element is deserialized alone, so one bad element does not affect the
                // others unless it throws.
                foreach (JsonNode jData in dataNode.AsArray())//返回的是列表
                {
                    AdOperationModel temp = JsonParser.Instanse.DeserializeToStr<AdOperationModel>(jData.ToString());
                    if (temp != null)
                    {
                        temp.OperationType = adType;
                        //根据配置数据的疲劳值配置来过滤掉不符合条件的数据
                        if (temp.fatigueswitch == 1 && AdOperationConfig.Instance.IsFatigued(temp))
                        {
                            // Fatigued entries are excluded from selection and their ids are
                            // recorded so the next request can exclude them.
                            if (_fatigueDegreeDic.TryGetValue(adType, out var listFatigue))
                            {
                                listFatigue.Add(temp.id);
                            }
                            else
                            {
                                listFatigue = new List<int>();
                                listFatigue.Add(temp.id);
                                _fatigueDegreeDic.Add(adType, listFatigue);
                            }
                            continue;
                        }

                        DateTime startTime = PrivotecHelper.UnixTimeStampToDateTime(temp.starttime);
                        DateTime endTime = PrivotecHelper.UnixTimeStampToDateTime(temp.endtime);
                        DateTime now = DateTime.Now;
                        // The window is inclusive at both ends.
                        if (startTime > now || endTime < now)//不符合时间条件，不取
                        {
                            continue;
                        }

                        // Only a strictly higher priority replaces the current choice, so on ties
                        // the earlier element wins.
                        if (model == null || model.priority < temp.priority)//取priority最大的数据
                        {
                            model = temp;
                        }
                    }
                }

                // The fatigue record is kept only when nothing was chosen and the backend returned
                // a full page. For example, five fatigued entries keep the ids for a requery,
                // while three fatigued entries drop them.
                if (dataNode.AsArray().Count < MAX_RETURN_COUNT || model != null)//已取到数据或返回数量不足，则不再查询
                {
                    _fatigueDegreeDic.Remove(adType);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
            return model;
        }

        private async Task DownLoadLoginImageAsync(AdOperationModel operationModel)
        {
            try
            {
                // A null material makes this check throw, and the catch logs it.
                if (operationModel == null || operationModel.OperationType != AdOperationType.LoginBox ||
                    string.IsNullOrEmpty(operationModel.material.imgurl))
                {
                    return;
                }
                string folderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                // Removes the previous image first because the new one may have a different
                // extension and the lookup is by name without extension.
                DeleteLoginImage();

                //异步
                Uri uri = new Uri(operationModel.material.imgurl);
                // Segments excludes the query string. For example, ".../banner%20a.png?x=1" gives
                // "banner a.png" and then ".png".
                string extensionStr = Path.GetExtension(HttpUtility.UrlDecode(uri.Segments.Last()));
                string filePath = Path.Combine(folderPath, "login-operation" + extensionStr);
                // A null result ends the download with no file written and the previous path left
                // as it was.
                byte[] buffer = await HttpHelper.HttpByteArrayAsync(operationModel.material.imgurl, TIMEOUT);
                if (buffer == null)
                {
                    LogHelper.Quote.LogError("DownLoadLoginImageAsync failed");
                    return;
                }
                // FileMode.Create overwrites any file of the same name.
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    fs.Write(buffer, 0, buffer.Length);
                }
                // The path is published only once the file is on disk.
                if (File.Exists(filePath))
                {
                    _loginOperationFilePath = filePath;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        private void DeleteLoginImage()
        {
            //先删
            string defaultDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users");
            // Called only after the users folder has been ensured to exist, since GetFiles throws
            // on a missing directory.
            string[] files = Directory.GetFiles(defaultDataPath);
            if (files != null && files.Length > 0)
            {
                string loginOperationFile = files.FirstOrDefault(r =>
                {
                    // The match is case-sensitive and ignores the extension, so the first file
                    // named login-operation with any extension is deleted.
                    return Path.GetFileNameWithoutExtension(r).Equals("login-operation");
                });
                if (!string.IsNullOrEmpty(loginOperationFile))
                {
                    File.Delete(loginOperationFile);
                }
            }
        }
        #endregion
    }
}
