/*
 * Tracks the windows currently open in a multi-screen layout and keeps the current multi-screen
 * project in step with them. Add and remove calls update a window list and a set of removed IDs
 * under one lock, then schedule SaveProject. GetAllWindowModels reads both under that lock and
 * merges them with the saved project on the UI thread. LaunchBuApp only maps a launch result to a
 * ResultInfo.
 */
using Flight.Base;
using Privotec.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Sdk.MultiScreen;
using Jalsavan.Sdk;
using System.Windows.Threading;
using System.Windows;

namespace Product.Data
{
    /// <summary>
    /// 提供进程管理相关的服务实现。
    /// 负责子窗口数据的管理和进程启动功能。
    /// </summary>
    internal class DpProcessManageServiceHandler : IProcessManageService
    {
       /// <summary>
       /// Holds the running windows, at most one per ID, because AddWindowData replaces entries
       /// with the same ID. It is guarded by _windowDataLock.
       /// </summary>
       List<MultiScreenWindowModel> _windowDataList=new List<MultiScreenWindowModel>();
        private readonly object _windowDataLock = new object();
        /// <summary>
        /// Holds IDs of closed windows whose saved config must be hidden from GetAllWindowModels
        /// until SaveProject has written the project.
        /// </summary>
        private readonly HashSet<string> _removedWindowIds = new HashSet<string>();
        public List<MultiScreenWindowModel> GetAllWindowModels()
        {
            var currentProject = AppService.GetService<IMultiScreenProjectConfigService>().GetCurrentProject();
            // Dispatcher.Invoke runs the lambda synchronously on the UI thread, so the merged list
            // is returned directly to the caller.
            var task = Application.Current.Dispatcher.Invoke(() =>
            {
                var runningWindows = new List<MultiScreenWindowModel>();
                var removedWindowIds = new List<string>();
                lock (_windowDataLock)
                {
                    runningWindows.AddRange(_windowDataList);
                    removedWindowIds.AddRange(_removedWindowIds);
                }

                if (Privotec.Sdk.LayoutWindowManager.PrimaryWindow != null)
                {
                    var items = Privotec.Sdk.MultiScreen.MultiScreenProjectHelper.ConvertToWindowData(Privotec.Sdk.LayoutWindowManager.PrimaryWindow);
                    runningWindows.Add(items);
                }

                // Example: saved [A, B], removed {B}, and running [A2 with ID A, C] give [A2, C].
                // The primary window is added last, so it replaces any entry with the same ID.
                return MergeWindowModels(currentProject?.WindowsData, runningWindows, removedWindowIds);
            });
            return task;
        }
 
        /// <summary>
        /// 启动BU应用并返回标签ID
        /// </summary>
        public async Task<ResultInfo<int>> LaunchBuApp(LaunchAppArg arg)
        {
            var tabId = await DataProcessMessageHub.TryLaunchBuAppAsync(arg);
            if (tabId.IsError)
            {
                // Any launch error maps to code -1 with tab ID 0; success gives code 0 and the tab
                // ID.
                return new ResultInfo<int>(-1, "launch buapp failed", 0);
            }
            return new ResultInfo<int>(0, "ok", tabId.Data);
        }

        /// <summary>
        /// 添加子窗口数据到服务端列表
        /// </summary>
        public void AddWindowData(MultiScreenWindowModel windowModel)
        {
            if (windowModel != null)
            {
                lock (_windowDataLock)
                {
                    var existingWindowData = _windowDataList.Find(r => r.ID == windowModel.ID);
                    if (existingWindowData != null)
                    {
                        _windowDataList.Remove(existingWindowData);
                    }
                    _windowDataList.Add(windowModel);
                    // Re-adding an ID cancels a pending removal, so its config appears again in
                    // the merge.
                    _removedWindowIds.Remove(windowModel.ID);
                }
                // This call is not awaited: AddWindowData returns at once and the save runs after
                // a 10 ms delay.
                SaveProject(true, windowModel.ID);
            }
        }
 
        public void RemoveWindowData(string windowId)
        {
            // During a manual exit, closing a window changes neither the list nor the project.
            if (MultiScreenWindowMaker.IsExitManually)
                return;
            if (string.IsNullOrEmpty(windowId))
                return;
            bool shouldSave = false;
            lock (_windowDataLock)
            {
                var existingWindowData = _windowDataList.Find(r => r.ID == windowId);
                if (existingWindowData != null)
                {
                    _windowDataList.Remove(existingWindowData);
                }

                // 程序内项目间切换应用指定窗口配置时，关闭旧窗口只清理运行态，不能把目标项目里
                // 同 ID 的窗口配置或任何已有配置误判为用户删除。
                if (!MultiScreenWindowMaker.IsApplyingMultiScreenProject)
                {
                    _removedWindowIds.Add(windowId);
                    shouldSave = true;
                }
            }

            if (shouldSave)
            {
                SaveProject(false, windowId);
            }
        }

        /// <summary>
        /// Saved windows come first, in their saved order, minus removed IDs and null entries.
        /// Running windows then replace the entry with the same ID in place or are appended.
        /// </summary>
        private static List<MultiScreenWindowModel> MergeWindowModels(
            List<MultiScreenWindowModel> oldWindows,
            List<MultiScreenWindowModel> runningWindows,
            List<string> removedWindowIds)
        {
            var result = new List<MultiScreenWindowModel>();
            if (oldWindows != null)
            {
                foreach (var oldWindow in oldWindows)
                {
                    if (oldWindow != null && !ContainsWindowId(removedWindowIds, oldWindow.ID))
                    {
                        result.Add(oldWindow);
                    }
                }
            }

            foreach (var runningWindow in runningWindows)
            {
                if (runningWindow == null) continue;
                var index = result.FindIndex(r => r.ID == runningWindow.ID);
                if (index >= 0)
                {
                    result[index] = runningWindow;
                }
                else
                {
                    result.Add(runningWindow);
                }
            }

            return result;
        }

        private static bool ContainsWindowId(List<string> windowIds, string windowId)
        {
            // A null list or an empty ID counts as not removed, so saved windows with empty IDs
            // are always kept.
            return windowIds != null
                && !string.IsNullOrEmpty(windowId)
                && windowIds.Contains(windowId);
        }

        private async Task SaveProject(bool isAdd, string windowId)
        {
            // Awaiting the delay returns control to the caller first. If either flag is then set,
            // nothing is saved and a removed ID stays in _removedWindowIds.
            await Task.Delay(10);
            if (MultiScreenWindowMaker.IsExitManually || MultiScreenWindowMaker.IsApplyingMultiScreenProject)
                return;
            if (!isAdd)
                AppService.GetService<IMultiScreenProjectConfigService>().DeleteCurrentProjectWindowConfig(windowId);
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                MultiScreenProjectHelper.SaveCurrentToProject();
                if (!isAdd)
                {
                    lock (_windowDataLock)
                    {
                        // Once the project is saved without this window, the ID no longer needs to
                        // be hidden in GetAllWindowModels.
                        _removedWindowIds.Remove(windowId);
                    }
                }
            });
        }
    }
}
