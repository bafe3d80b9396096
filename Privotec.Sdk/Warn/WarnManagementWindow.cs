using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privotec.Interface;
using Privotec.UI.Controls;

namespace Privotec.Sdk.Warn
{
    /// <summary>
    /// The alert centre's window (no known one; a plain form of what DpWarnManagerServiceHandler.ShowWarnWindow
    /// asks for): one window per process, with the alerts (local and cloud pages) and the
    /// results of those that fired. Showing the results marks them read. The lists follow WarnManager's
    /// changes while the window is open.
    /// </summary>
    public class WarnManagementWindow : PrivotecWindow
    {
        private static WarnManagementWindow _instance;

        private readonly TabControl _tabs = new TabControl();
        private readonly TabControl _pages = new TabControl();
        private readonly ListBox _localList = new ListBox();
        private readonly ListBox _cloudList = new ListBox();
        private readonly ListBox _resultList = new ListBox();

        public WarnManagementWindow()
        {
            title = "预警管理";
            Width = 640;
            Height = 420;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _pages.Items.Add(new TabItem { Header = "云端预警", Content = _cloudList });
            _pages.Items.Add(new TabItem { Header = "本地预警", Content = _localList });
            _tabs.Items.Add(new TabItem { Header = "预警列表", Content = _pages });
            _tabs.Items.Add(new TabItem { Header = "预警结果", Content = _resultList });
            _tabs.SelectionChanged += (s, e) => { if (e.Source == _tabs) OnTabChanged(); };
            Content = _tabs;
            WarnManager.WarnDataListChanged += OnWarnDataListChanged;
            WarnManager.WarnResultDataChanged += OnWarnResultDataChanged;
            Closed += (s, e) =>
            {
                WarnManager.WarnDataListChanged -= OnWarnDataListChanged;
                WarnManager.WarnResultDataChanged -= OnWarnResultDataChanged;
                _instance = null;
            };
            RefreshWarnData();
            RefreshResults();
        }

        /// <summary>
        /// Opens the window (or brings the open one forward) on the tab and page the argument names.
        /// </summary>
        public static void ShowWarnWindow(OpenWarnWindowArg arg)
        {
            _instance ??= new WarnManagementWindow();
            _instance._pages.SelectedIndex = arg?.SelectedPage == WarnPage.LocalPage ? 1 : 0;
            _instance._tabs.SelectedIndex = arg?.SelectedTab == WarnTab.WarnResultTab ? 1 : 0;
            _instance.Show();
            _instance.Activate();
        }

        private void OnTabChanged()
        {
            if (_tabs.SelectedIndex == 1)
            {
                WarnManager.MarkResultsRead(WarnType.All);
            }
        }

        private void OnWarnDataListChanged(bool added, WarnType warnType) => Dispatcher.InvokeAsync(RefreshWarnData);

        private void OnWarnResultDataChanged() => Dispatcher.InvokeAsync(RefreshResults);

        private async void RefreshWarnData()
        {
            _localList.ItemsSource = (await WarnManager.GetWarnDataListAsync(WarnType.Local)).Select(Describe).ToList();
            _cloudList.ItemsSource = (await WarnManager.GetWarnDataListAsync(WarnType.Cloud)).Select(Describe).ToList();
        }

        private void RefreshResults()
        {
            _resultList.ItemsSource = WarnManager.GetWarnResultDataList(WarnType.All)
                .Select(r => $"{(r.UnReaded ? "● " : "")}{r.StrTime}  {r.Stockmarket}{r.StockCode}  {r.ReusltName}  {r.comment}").ToList();
        }

        private static string Describe(WarnDataModel w)
        {
            return $"{w.Security}  {w.CodeName}  {w.warn_type} {w.value}  {(w.WarnStatus == WarnStatus.Open ? "开启" : "关闭")}  {w.comment}";
        }
    }
}
