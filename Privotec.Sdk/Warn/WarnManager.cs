/*
 * Keeps the signed-in user's alerts and fired results in two in-memory lists, each read lazily
 * from its JSON file under the account's Warn folder and rewritten in full after a change. Every
 * read or change of either list happens under one lock; saving takes the lock again, and events
 * are raised after it is released. Changing calls follow one order: change the list, save, then
 * raise the specific event and the general one (WarnDataListChanged or WarnResultDataChanged) that
 * windows such as WarnManagementWindow listen to. The Task-returning methods complete at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;

namespace Privotec.Sdk.Warn
{
    /// <summary>
    /// The alert centre of the data process: the user's alerts (local ones and cloud ones), the
    /// results of those that fired and the security the alert panel is set on, kept in
    /// users\&lt;account&gt;\Warn\ (WarnDataList.json, WarnResultList.json). Adding, changing and
    /// deleting an alert, and a cloud alert's push (HandleCloudWarnDataTriggered), raise the events
    /// the warn service hands on to the window processes.
    /// </summary>
    public static class WarnManager
    {
        /// <summary>
        /// How many alerts a user may keep. No known limit: a plain default chosen here.
        /// </summary>
        public const int MaxWarnCount = 100;

        /// <summary>
        /// The code of refused calls; success uses ResultInfo.SuccessNo.
        /// </summary>
        public const int ErrorNo = -1;

        /// <summary>
        /// Guards both lists; every use of the lazy properties below takes it.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Null until first use, or again after LoadUserData clears it.
        /// </summary>
        private static List<WarnDataModel> _warnDataList;
        private static List<ResultData> _resultDataList;
        /// <summary>
        /// The security the alert panel is set on; read and written without the lock.
        /// </summary>
        private static Security _globalSecurity;

        public static event Action<WarnType> ResultReaded;
        public static event Action<WarnDataModel> LocalWarnAdd;
        public static event Action<WarnDataModel> LocalWarnUpdate;
        public static event Action<WarnDataModel> LocalWarnDelete;
        public static event Action<bool, WarnType> WarnDataListChanged;
        public static event Action<WarnDataModel, string> LocalWarnTriggered;
        public static event Action<CloudTriggerArg> CloudTriggered;
        public static event Action<AlertEventArgs> ResultTriggered;
        public static event Action<AlertEventArgs> AlertFlashingTriggered;
        public static event Action WarnResultDataChanged;

        /// <summary>
        /// The alert modes the user chose last (for the next alert he adds).
        /// </summary>
        public static Dictionary<WarnMode, bool> Last_WarnModeMap { get; set; } = new Dictionary<WarnMode, bool>
        {
            { WarnMode.MessageTip, true }, { WarnMode.Voice, true }, { WarnMode.Phone, false }, { WarnMode.Always, false },
        };

        /// <summary>
        /// Built from the current account on each access, so the paths follow a change of account,
        /// while the cached lists do not until LoadUserData runs.
        /// </summary>
        private static string FolderPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "Warn");

        private static string WarnDataPath => Path.Combine(FolderPath, "WarnDataList.json");

        private static string ResultDataPath => Path.Combine(FolderPath, "WarnResultList.json");

        /// <summary>
        /// A missing or unreadable file gives an empty list; the list is created once and then
        /// changed in place.
        /// </summary>
        private static List<WarnDataModel> WarnDataList => _warnDataList ??= Read<WarnDataDto>(WarnDataPath).Select(d => d.ToModel()).ToList();

        private static List<ResultData> ResultDataList => _resultDataList ??= Read<ResultDataDto>(ResultDataPath).Select(d => d.ToModel()).ToList();

        /// <summary>
        /// Reads the signed-in user's alerts and results (after login; before it, the first use reads them).
        /// </summary>
        public static void LoadUserData()
        {
            lock (_lock)
            {
                _warnDataList = null;
                _resultDataList = null;
                // Reading both counts forces both files to be read now, under the lock, instead of
                // on the next use.
                _ = WarnDataList.Count + ResultDataList.Count;
            }
        }

        public static Task<List<WarnDataModel>> GetWarnDataListAsync(WarnType warnType)
        {
            lock (_lock)
            {
                // A new list on each call, so callers may change it, though the alert objects in
                // it are the stored ones.
                return Task.FromResult(WarnDataList.Where(w => warnType == WarnType.All || w.WarnType == warnType).ToList());
            }
        }

        /// <summary>
        /// The securities that carry an alert, each once.
        /// </summary>
        public static List<Security> GetWarnSecurityList()
        {
            lock (_lock)
            {
                // Distinct uses Security's equality, so several alerts on one security give one
                // entry.
                return WarnDataList.Select(w => w.Security).Where(Security.IsGood).Distinct().ToList();
            }
        }

        public static List<ResultData> GetWarnResultDataList(WarnType warnType)
        {
            lock (_lock)
            {
                // Results match by the type's name, so WarnType.Cloud picks results whose
                // ResultType is "Cloud"; All takes every result.
                return ResultDataList.Where(r => warnType == WarnType.All || r.ResultType == warnType.ToString()).ToList();
            }
        }

        public static Task<ImageType> GetBellStatus(bool fromTitleBar, Security security) => Task.FromResult(GetBellStatusSync(fromTitleBar, security));

        /// <summary>
        /// The bell of the title bar (every alert) or of a security (the one given, else the panel's):
        /// flashing while a result of it is unread, able while one of its alerts is on, disabled
        /// while its alerts are all off, none without alerts.
        /// </summary>
        public static ImageType GetBellStatusSync(bool fromTitleBar, Security security)
        {
            // The title bar passes a null target, and Matches then accepts everything; otherwise
            // only the security given, or the panel's when none is given, matches.
            var target = fromTitleBar ? null : security ?? _globalSecurity;
            bool Matches(Security s) => target == null || s == target;
            lock (_lock)
            {
                // An unread result outranks the rest, so one unread cloud push flashes the bell
                // even while all alerts are off.
                if (ResultDataList.Any(r => r.UnReaded && Matches(r.warndata?.Security)))
                {
                    return ImageType.Flashing;
                }
                var alerts = WarnDataList.Where(w => Matches(w.Security)).ToList();
                if (alerts.Count == 0)
                {
                    return ImageType.None;
                }
                // Two alerts on the security, one Open and one closed, give Able; both closed give
                // DisAble.
                return alerts.Any(w => w.WarnStatus == WarnStatus.Open) ? ImageType.Able : ImageType.DisAble;
            }
        }

        /// <summary>
        /// The panel's security, whatever type is asked for.
        /// </summary>
        public static Security GetWarnSecurity(WarnType warnType) => _globalSecurity;

        public static void SetWarnSecurity(Security security)
        {
            _globalSecurity = security;
        }

        public static Security GetLastSetGlobalSecurity() => _globalSecurity;

        public static int GetAvaliableCount()
        {
            lock (_lock)
            {
                // Clamped at zero, so a file holding more than MaxWarnCount alerts reports 0 free
                // instead of a negative count; with 98 stored, 2 remain.
                return Math.Max(0, MaxWarnCount - WarnDataList.Count);
            }
        }

        /// <summary>
        /// With 2 free, IsOverCountLimit(3) is true and IsOverCountLimit(2) is false.
        /// </summary>
        public static bool IsOverCountLimit(int addCount = 1) => addCount > GetAvaliableCount();

        /// <summary>
        /// Adds the alert (a new WarnId when it has none) and saves the list; refused past the limit.
        /// </summary>
        public static Task<ResultInfo> AddNewWarn(WarnDataModel warnData, ImageType type)
        {
            if (warnData == null)
            {
                return Task.FromResult(new ResultInfo(ErrorNo, "no alert"));
            }
            if (IsOverCountLimit())
            {
                return Task.FromResult(new ResultInfo(ErrorNo, $"at most {MaxWarnCount} alerts"));
            }
            // Add may fill in WarnId and Time on the caller's object before storing it.
            Add(warnData);
            SaveWarnDataList();
            // Events follow the save, so a listener that reads the file sees the new alert.
            LocalWarnAdd?.Invoke(warnData);
            WarnDataListChanged?.Invoke(true, warnData.WarnType);
            return Task.FromResult(new ResultInfo(ResultInfo.SuccessNo, "ok"));
        }

        public static Task<ResultInfo<List<AddWarnResult>>> AddNewWarnList(List<WarnDataModel> warnDataList)
        {
            // Null entries are dropped first, so they neither count against the limit nor reach
            // Add.
            warnDataList = warnDataList?.Where(w => w != null).ToList() ?? new List<WarnDataModel>();
            // The whole batch is refused when it does not fit: with 98 stored, three new alerts
            // add none, not two.
            if (IsOverCountLimit(warnDataList.Count))
            {
                return Task.FromResult(new ResultInfo<List<AddWarnResult>>(ErrorNo, $"at most {MaxWarnCount} alerts"));
            }
            var added = new List<AddWarnResult>();
            foreach (var warnData in warnDataList)
            {
                Add(warnData);
                // CloudWarnId is the WarnId that Add kept or just assigned.
                added.Add(new AddWarnResult { WarnData = warnData, CloudWarnId = warnData.WarnId });
                LocalWarnAdd?.Invoke(warnData);
            }
            // One save for the whole batch, then one list-changed event per alert type present, so
            // a mixed local and cloud batch raises it twice.
            SaveWarnDataList();
            foreach (var warnType in warnDataList.Select(w => w.WarnType).Distinct())
            {
                WarnDataListChanged?.Invoke(true, warnType);
            }
            return Task.FromResult(new ResultInfo<List<AddWarnResult>>(ResultInfo.SuccessNo, "ok", added));
        }

        public static Task<ResultInfo> UpdateWarnData(WarnDataModel warnData)
        {
            lock (_lock)
            {
                // Found by WarnId; the stored object is replaced by the one given, not updated
                // field by field.
                var index = WarnDataList.FindIndex(w => w.WarnId == warnData?.WarnId);
                if (index < 0)
                {
                    return Task.FromResult(new ResultInfo(ErrorNo, "no such alert"));
                }
                WarnDataList[index] = warnData;
            }
            SaveWarnDataList();
            LocalWarnUpdate?.Invoke(warnData);
            WarnDataListChanged?.Invoke(false, warnData.WarnType);
            return Task.FromResult(new ResultInfo(ResultInfo.SuccessNo, "ok"));
        }

        /// <summary>
        /// Removes the alert; the list is saved unless the caller saves it later.
        /// </summary>
        public static Task<ResultInfo> DeleteWarnData(WarnDataModel warnData, bool needPersistSave = true)
        {
            WarnDataModel removed;
            lock (_lock)
            {
                // Only the first alert with that WarnId is removed.
                removed = WarnDataList.FirstOrDefault(w => w.WarnId == warnData?.WarnId);
                if (removed == null)
                {
                    return Task.FromResult(new ResultInfo(ErrorNo, "no such alert"));
                }
                WarnDataList.Remove(removed);
            }
            // DeleteWarnDataList passes false so the file is written once after the whole batch.
            if (needPersistSave)
            {
                SaveWarnDataList();
            }
            LocalWarnDelete?.Invoke(removed);
            WarnDataListChanged?.Invoke(false, removed.WarnType);
            return Task.FromResult(new ResultInfo(ResultInfo.SuccessNo, "ok"));
        }

        public static async Task<ResultInfo> DeleteWarnDataList(List<WarnDataModel> warnDataList)
        {
            var failed = 0;
            foreach (var warnData in warnDataList ?? new List<WarnDataModel>())
            {
                // A missing alert is counted but does not stop the loop: with three given and one
                // not found, two are removed and the call reports "1 alerts not found".
                if ((await DeleteWarnData(warnData, false)).IsError)
                {
                    failed++;
                }
            }
            // Saved even when nothing was removed.
            SaveWarnDataList();
            return failed == 0 ? new ResultInfo(ResultInfo.SuccessNo, "ok") : new ResultInfo(ErrorNo, $"{failed} alerts not found");
        }

        /// <summary>
        /// A cloud alert's push: its status (on, off, deleted) is applied to the cloud alert of that id,
        /// and the trigger is kept as an unread result; the cloud and result events follow.
        /// </summary>
        public static void HandleCloudWarnDataTriggered(CloudTriggerArg arg)
        {
            if (arg == null)
            {
                return;
            }
            // Without both a market id and a code, the result and events carry
            // Security.BadSecurity.
            var security = string.IsNullOrEmpty(arg.MarketId) || string.IsNullOrEmpty(arg.Code) ? Security.BadSecurity : new Security(arg.MarketId, arg.Code);
            WarnDataModel warnData;
            lock (_lock)
            {
                // Only a cloud alert can match; a push whose id matches no alert still yields a
                // result, with an alert model built from the push's id, security and status.
                warnData = WarnDataList.FirstOrDefault(w => w.WarnType == WarnType.Cloud && w.WarnId == arg.WarnId);
                if (warnData != null)
                {
                    // The pushed status is written onto the stored alert; Deleted also takes it
                    // out of the list, while the result below still refers to it.
                    warnData.WarnStatus = arg.Status;
                    if (arg.Status == WarnStatus.Deleted)
                    {
                        WarnDataList.Remove(warnData);
                    }
                }
                // Inserted at the front so the list runs newest first; the GUID's "N" format gives
                // a 32-digit hex id.
                ResultDataList.Insert(0, new ResultData
                {
                    warndata = warnData ?? new WarnDataModel { WarnId = arg.WarnId, Security = security, type = WarnType.Cloud.ToString(), WarnStatus = arg.Status },
                    UnReaded = true,
                    BellType = ImageType.Flashing,
                    ReusltName = arg.Title,
                    comment = arg.Message,
                    ResultType = WarnType.Cloud.ToString(),
                    Time = arg.TriggerTime,
                    StrTime = arg.TriggerTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    Stockmarket = arg.MarketId,
                    StockCode = arg.Code,
                    Id = Guid.NewGuid().ToString("N"),
                });
            }
            // The alert list is saved and announced only when an alert changed; the results are
            // saved every time.
            if (warnData != null)
            {
                SaveWarnDataList();
                WarnDataListChanged?.Invoke(false, WarnType.Cloud);
            }
            SaveResultDataListToJson();
            CloudTriggered?.Invoke(arg);
            // One event argument goes to both result listeners, carrying the flashing bell.
            var alert = new AlertEventArgs(security, ImageType.Flashing);
            ResultTriggered?.Invoke(alert);
            AlertFlashingTriggered?.Invoke(alert);
            WarnResultDataChanged?.Invoke();
        }

        /// <summary>
        /// The user has seen the results of that type (all for All): they are no longer unread.
        /// </summary>
        public static void MarkResultsRead(WarnType warnType)
        {
            var changed = false;
            lock (_lock)
            {
                // Only unread results of the type are touched; All covers every type.
                foreach (var result in ResultDataList.Where(r => r.UnReaded && (warnType == WarnType.All || r.ResultType == warnType.ToString())))
                {
                    result.UnReaded = false;
                    changed = true;
                }
            }
            // Nothing is saved and no event is raised when every matching result was already read,
            // so repeated calls, such as each switch to the results tab, stay quiet.
            if (changed)
            {
                SaveResultDataListToJson();
                ResultReaded?.Invoke(warnType);
                WarnResultDataChanged?.Invoke();
            }
        }

        public static void SaveResultDataListToJson()
        {
            lock (_lock)
            {
                // The whole result list is converted and written under the lock.
                Write(ResultDataPath, ResultDataList.Select(r => r.ToDto()).ToList());
            }
        }

        private static void Add(WarnDataModel warnData)
        {
            // The id and time are filled in on the caller's object, so the instance passed in
            // carries them after the call.
            if (string.IsNullOrEmpty(warnData.WarnId))
            {
                warnData.WarnId = Guid.NewGuid().ToString("N");
            }
            if (warnData.Time == default)
            {
                warnData.Time = DateTime.Now;
            }
            lock (_lock)
            {
                WarnDataList.Add(warnData);
            }
        }

        private static void SaveWarnDataList()
        {
            lock (_lock)
            {
                Write(WarnDataPath, WarnDataList.Select(w => w.ToDto()).ToList());
            }
        }

        /// <summary>
        /// Any failure to read or parse is logged and gives an empty list, as does a missing file
        /// or a JSON null.
        /// </summary>
        private static List<T> Read<T>(string path)
        {
            try
            {
                return File.Exists(path) ? JsonSerializer.Deserialize<List<T>>(File.ReadAllText(path)) ?? new List<T>() : new List<T>();
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"WarnManager: {path} unreadable: {ex.Message}");
                return new List<T>();
            }
        }

        private static void Write<T>(string path, List<T> list)
        {
            // The first save creates the account's Warn folder; the file is replaced whole.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(list));
        }
    }
}
