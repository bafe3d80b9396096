/*
 * Builds the indicator window lazily and reuses it. Each call retitles it, refills both lists,
 * then shows and activates it. Closing the window clears the field, so the next call builds a new
 * one. The task is already complete on return, and the calls touch WPF controls, so they belong on
 * the UI thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.UI.Controls;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// The indicator manager window of the data process (no known one; a plain form of what
    /// DpWindowManageServiceHandler.ShowIndicatorWinAsync asks for): one window, opened or
    /// brought forward for the chart page that asks, listing the page's main and deputy indicators
    /// with the asked one selected.
    /// </summary>
    public class IndicatorWindowManager
    {
        /// <summary>
        /// The one shared manager, so every page shares a single window.
        /// </summary>
        public static IndicatorWindowManager Instance { get; } = new IndicatorWindowManager();

        /// <summary>
        /// Null before the first call and again after the window closes.
        /// </summary>
        private PrivotecWindow _window;
        /// <summary>
        /// Both list boxes are made once and reused by every window this class builds.
        /// </summary>
        private readonly ListBox _mainList = new ListBox();
        private readonly ListBox _deputyList = new ListBox();

        public Task ShowIndicatorWinAsync(string pageName, Period period, string indicatorId, IndicatorManagerBtnListDto indicatorBtnList, IndicatorManagerFromType fromType, Security security)
        {
            if (_window == null)
            {
                _window = new PrivotecWindow { Width = 480, Height = 400, WindowStartupLocation = WindowStartupLocation.CenterScreen };
                var panel = new Grid();
                panel.ColumnDefinitions.Add(new ColumnDefinition());
                panel.ColumnDefinitions.Add(new ColumnDefinition());
                panel.Children.Add(Column("主图指标", _mainList, 0));
                panel.Children.Add(Column("副图指标", _deputyList, 1));
                _window.Content = panel;
                // Clearing the field here is what makes the next call rebuild the window.
                _window.Closed += (s, e) => _window = null;
            }
            // TrimEnd drops only trailing blanks. With no valid security but period name "1分", the
            // title reads "指标管理 K  1分", with two inner spaces left.
            _window.title = $"指标管理 {pageName} {(Security.IsGood(security) ? security.ToString() : string.Empty)} {period?.name}".TrimEnd();
            // The same indicatorId is sought in both lists, so it is selected in whichever list
            // holds it.
            Fill(_mainList, indicatorBtnList?.AllMainToggleBtnList, indicatorId);
            Fill(_deputyList, indicatorBtnList?.AllDeputyToggleBtnList, indicatorId);
            _window.Show();
            // Activate brings an already open window to the front.
            _window.Activate();
            return Task.CompletedTask;
        }

        private static UIElement Column(string header, ListBox list, int column)
        {
            var box = new GroupBox { Header = header, Content = list, Margin = new Thickness(4) };
            Grid.SetColumn(box, column);
            return box;
        }

        private static void Fill(ListBox list, List<string> indicators, string selected)
        {
            // The copy keeps the list box off the caller's list, and a null list shows as empty.
            list.ItemsSource = indicators?.ToList() ?? new List<string>();
            // Selection is null, which clears it, when the id is absent or the list is null.
            list.SelectedItem = indicators?.FirstOrDefault(i => i == selected);
        }
    }
}
