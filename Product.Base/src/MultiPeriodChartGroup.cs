/*
 * Hosts a grid of up to four by four chart cells that show one security at several periods side by
 * side. Each cell has an index of row*4+column, and the parallel lists (_borderList,
 * _periodCmbList, _trendList, _candleList and the two container lists) are filled with 16
 * placeholders on first load and indexed by that number. Each visible cell is built lazily at idle
 * time with a period combo box and two containers, one for an intraday trend chart and one for a
 * candle chart, and the combo selection decides which of the two is shown. The layout, the period
 * of each cell and its indicator choices are read from and written to a per-user INI file. Mouse
 * or arrow-key movement copies the cross line of the hovered chart into the other cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using Privotec.Sdk;
using Privotec.Util;
using Privotec.Interface;
using Privotec.Sdk.ModuleModel;
using Privotec.Core;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using Flight.Base;
using System.IO;
using Privotec.UI.Theming;
using Privotec.CompositeControl;
using Privotec.Core.Protocols;
#nullable disable
namespace Product.Base
{
    /// <summary>
    /// Widget holding the whole multi-period grid; it stays collapsed until its host makes it
    /// visible.
    /// </summary>
    public class MultiPeriodChartGroup : Widget,IMultiPeriodChartGroup
    {
        private Widget _parentWidget;
        /// <summary>
        /// Component types whose chart functions InitFunctionByComponentType registers on each
        /// trend chart group in MakeTrendChartGroup.
        /// </summary>
        private List<ComponentType> _trendTypeList = new List<ComponentType>() { ComponentType.Line, ComponentType.PriceVolume, ComponentType.Distribution, ComponentType.PriceClose, ComponentType.Pressure, ComponentType.Average, ComponentType.PriceVolumeIncreace, ComponentType.PriceVolumeAverage, ComponentType.ScrollJobber, ComponentType.FiveOrders, ComponentType.MainAccurateBuySell, ComponentType.NewLineChart, ComponentType.KLineChart, ComponentType.KSmoothLineChart,ComponentType.RSRSChart};
        /// <summary>
        /// Component types whose chart functions are registered on each candle chart group in
        /// MakeCandleChartGroup.
        /// </summary>
        private List<ComponentType> _candleTypeList = new List<ComponentType>() { ComponentType.Line, ComponentType.Pressure, ComponentType.PriceClose, ComponentType.Average, ComponentType.PriceVolume, ComponentType.Statistics, ComponentType.Distribution, ComponentType.PriceVolumeAverage, ComponentType.PriceVolumeIncreace, ComponentType.SimpleBB, ComponentType.CirclePainting, ComponentType.IntelligentChange, ComponentType.NewLineChart, ComponentType.ScrollJobber, ComponentType.WVAD, ComponentType.TwoLineChart, ComponentType.DeepTwoLineChart, ComponentType.TwoLineChartForBand, ComponentType.KLineChart, ComponentType.KSmoothLineChart, ComponentType.RSRSChart };
        /// <summary>
        /// Default period for each cell index, used by SetDefaultConfig when the INI data is empty
        /// or a cell has no CandlePeriod. It has 16 entries so every cell of the 4x4 grid has one,
        /// and cell 0 defaults to the intraday trend.
        /// </summary>
        private List<Period> _periodsList = new List<Period>() { Periods.trend, Periods.day, Periods.day, Periods.day, Periods.sixty_min, Periods.thirty_min, Periods.fifteen_min, Periods.day, Periods.five_min, Periods.three_min, Periods.one_min, Periods.day, Periods.week, Periods.month, Periods.season, Periods.year };
        /// <summary>
        /// Guards MultiPeriodChartGroup_Loaded so the 16 borders and the placeholder lists are
        /// created only on the first Loaded event; a second Loaded would otherwise append another
        /// full set.
        /// </summary>
        private bool is_first_init = true;
        /// <summary>
        /// Per-cell containers, null until MakeChartGroup builds that cell; SetRowColVisibility
        /// takes a null candle container as the sign that the cell still has to be built.
        /// </summary>
        private List<MultiPeriodChartContainer> _trendContainerList = new List<MultiPeriodChartContainer>();
        private List<MultiPeriodChartContainer> _candleContainerList = new List<MultiPeriodChartContainer>();
        /// <summary>
        /// Per-cell chart widgets, written by the factories MakeTrendChartGroup and
        /// MakeCandleChartGroup. An entry stays null until that container's widget exists, so every
        /// lookup here has to allow null.
        /// </summary>
        private List<Widget> _trendList = new List<Widget>();
        private List<Widget> _candleList = new List<Widget>();
        /// <summary>
        /// Every chart widget created so far, in creation order. Saving, cross-line mirroring and
        /// the focus lookup walk this list rather than the per-cell lists, and it can hold fewer
        /// than 16 items.
        /// </summary>
        private List<Widget> _allWidgetList = new List<Widget>();
        /// <summary>
        /// One border per cell in row-major order. The selected cell is marked by BrushKeys.L3 and
        /// all others use L1, and ChartGroup_IsVisibleChanged finds the selection by that brush.
        /// </summary>
        private List<Border> _borderList = new List<Border>();
        /// <summary>
        /// The 4x4 layout grid. A row or column is hidden by giving it zero size, and the Layout
        /// getter reads the current layout back from those sizes.
        /// </summary>
        private Grid _mainGrid
        {
            get;
        }
        /// <summary>
        /// Period choices offered in every combo box, rebuilt by LoadPeriods; SetDefaultConfig and
        /// the period-change handler search it by name.
        /// </summary>
        private List<Period> _periodList = new List<Period>();
        private List<ComboBox> _periodCmbList = new List<ComboBox>();
        /// <summary>
        /// Width of each period combo. The chart titles reserve the same width through
        /// SetTitleEmptyWidth, so the combo, placed over the top-left corner, does not cover title
        /// text.
        /// </summary>
        private double _periodCmbWidth = 60;
        /// <summary>
        /// 正在加载周期菜单
        /// </summary>
        private bool isLoadPeriodCmb;



        /// <summary>
        /// Starts at 0 to match border 0, which gets the L3 brush on load.
        /// </summary>
        private int _lastSelIndex;//上次选中的index
        /// <summary>
        /// Cell index whose combo currently shows the trend period, or -1 when none does. Only one
        /// cell is tracked, and SaveParamter writes IsShowTrend=True only for this cell.
        /// </summary>
        private int _trendShowIndex = -1;
        /// <summary>
        /// Starts as the placeholder bad security. InitComboBoxItem and ReloadPeriodCmb read its
        /// Market to decide whether second-based periods are offered.
        /// </summary>
        private Security _security = Security.BadSecurity;
        public Security security
        {
            get { return _security; }
            // Setting the security requests a year of trade days in the background and rebuilds
            // every period combo, because the new market may allow or forbid second periods.
            set
            {
                _security = value;
                RequestTradeDateInBackground(value);
                ReloadPeriodCmb();
            }
        }

        /// <summary>
		/// 获取相应图组
		/// </summary>
		public Widget FocusedWidget
        {
            // Returns the first widget in _allWidgetList that is both visible and focused, or null
            // when none is, for example before any cell has been built.
            get
            {
                Widget widget = null;
                foreach (Widget item in this._allWidgetList)
                {
                    if (item.IsVisible && item.IsFocused)
                    {
                        widget = item;
                        break;
                    }
                }
                return widget;
            }
        }
        /// <summary>
        /// 多周期图配置文件
        /// </summary>
        private string _filePath
        {
            // Recomputed on every access. It builds users/<account>/MultiScreen/<config
            // dir>/MutilPeriod/<page>.ini under the application base directory, creates the
            // directory if it is missing and seeds a new file with MutilCount=1-1. Every read or
            // write through this property therefore also touches the disk.
            get
            {
                string userAcc = Jalsavan.Sdk.NewProtocol.CurrentToken.Info.Account;
                string directoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("users/{0}/MultiScreen/{1}/MutilPeriod/", userAcc, _ownerWindow.MutilPeriodConfigInstance.ConfigDirectoryName));
                string filePath = directoryPath + _pageName + ".ini";

                if (!System.IO.Directory.Exists(directoryPath))
                {
                    System.IO.Directory.CreateDirectory(directoryPath);
                }

                if (!System.IO.File.Exists(filePath))
                {
                    // 1-1 holds zero-based last row and column indices, which LoadParamter turns
                    // into a two-by-two layout.
                    WinApi.WritePrivateProfileString("Config", "MutilCount", "1-1", filePath); ;
                }
                return filePath;
            }
        }
        /// <summary>
        /// Page name used as the INI file name, as the key into the page-to-indicator dictionary
        /// and as each chart group's SubPageName.
        /// </summary>
        public string _pageName;
        /// <summary>
        /// Default value passed when reading TrendSelectIndex and CandleSelectIndex, so
        /// SetDefaultConfig can tell a missing key from a key stored with an empty value.
        /// </summary>
        private const string DefaultSectionVal = "DEFAULTSECTIONNULL";
        private Privotec.Sdk.LayoutWindow _ownerWindow;
        public MultiPeriodChartGroup(Widget parentWidget, Privotec.Sdk.LayoutWindow ownWindow,string pageName)
        {
            // Starts collapsed with every grid row and column at zero size. No cells exist until
            // the Loaded event, and nothing shows until LoadParamter sets a layout.
            _mainGrid = new Grid();
            _pageName = pageName;
            this.Visibility = Visibility.Collapsed;
            // 监听配置保存，保存分析周组图设置
            DistributedEventBus.Instance.Subscribe<LayoutWindowConfigSave>(OnWindowConfigSave);
            _ownerWindow = ownWindow;
            this._parentWidget = parentWidget;
            // 4 rows and 4 columns; the zero sizes set below keep all of them hidden until
            // SetRowColVisibility widens the chosen ones.
            controls_helper.set_grid_column_row(_mainGrid, 4, 4, true);//4X4的表格分割
            foreach (RowDefinition row in _mainGrid.RowDefinitions)
                row.Height = new GridLength(0);
            foreach (ColumnDefinition column in _mainGrid.ColumnDefinitions)
                column.Width = new GridLength(0);
            this.Child = _mainGrid;

            // Hiding the grid saves the configuration and showing it loads the configuration
            // again.
            _mainGrid.IsVisibleChanged += Gird_IsVisibleChanged;
            Loaded += MultiPeriodChartGroup_Loaded;
            MouseMove += MultiPeriodChartGroup_MouseMove;
            // Registered with handledEventsToo set to true, so Left and Right arrow keys still
            // refresh the mirrored cross lines when a child chart has already handled them.
            AddHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(MultiPeriodChartGroupHotKeyHandle), true);
        }

        

        /// <summary>
        /// Saves cell settings whenever the owning layout window publishes its configuration save;
        /// Dispose removes this subscription.
        /// </summary>
        private void OnWindowConfigSave(LayoutWindowConfigSave obj)
        {
            SaveParamter();
        }

        private void MultiPeriodChartGroup_Loaded(object sender, RoutedEventArgs e)
        {
            if (!is_first_init)
                return;
            is_first_init = false;//只加载一次
            LoadPeriods();
            // Creates the 16 cells in row-major order, so border k sits at row k/4 and column k%4.
            // The other per-cell lists get null entries here, so every index from 0 to 15 exists
            // before MakeChartGroup assigns into it.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    Border border = new Border();
                    border.SetBorderBrushKey(BrushKeys.L1);
                    // Cell 0 starts as the selected cell, matching the initial _lastSelIndex of 0.
                    if (i == 0 && j == 0)
                        border.SetBorderBrushKey(BrushKeys.L3);
                    border.Margin = new Thickness(2);
                    border.BorderThickness = new Thickness(1);
                    _borderList.Add(border);
                    _periodCmbList.Add(null);

                    _trendList.Add(null);
                    _candleList.Add(null);
                    _trendContainerList.Add(null);
                    _candleContainerList.Add(null);
                    _mainGrid.Children.Add(border);
                    Grid.SetRow(border, i);
                    Grid.SetColumn(border, j);

                }
            }
            // Applies the stored layout now that the borders exist. LoadParamter returns early if
            // it is called before this point, for example from an earlier visibility change.
            LoadParamter();
        }
        /// <summary>
        /// When a chart widget is shown or hidden, it gets focus only if it is the widget for the
        /// selected cell and for the period that cell shows. This sends keyboard input to the
        /// selected chart after a period swap.
        /// </summary>
        private void ChartGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Widget curChartGroup = sender as Widget;
            // The selected cell is found by comparing each border brush with the theme's L3 brush,
            // so this relies on SetBorderBrushKey assigning that same brush instance.
            Border curSelBorder = _borderList.FirstOrDefault(x => x.BorderBrush == Theme.Brushes[BrushKeys.L3]);
            int i = _borderList.IndexOf(curSelBorder);
            Widget curChartWidget;
            if ((curChartGroup as IRefactoryChartGroup).module_period == Periods.trend)
                curChartWidget = _trendList[i];
            else
                curChartWidget = _candleList[i];
            if (sender == curChartWidget)
            {
                curChartWidget.Focusable = true;
                curChartWidget.Focus();
            }
        }
        /// <summary>
        /// Marks the clicked chart's cell as selected by giving its border the L3 brush and every
        /// other border L1. A click on a widget not found in the list for its period is ignored.
        /// </summary>
        private void ChartGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Widget curChartGroup = sender as Widget;
            int index = 0;
            if ((curChartGroup as IRefactoryChartGroup).module_period == Periods.trend)
                index = _trendList.IndexOf(curChartGroup);
            else
                index = _candleList.IndexOf(curChartGroup);
            if (index < 0)
                return;
            if (_lastSelIndex != index)
            {
                int k = 0;
                foreach (Border item in _borderList)
                {
                    if (k == index)
                        item.SetBorderBrushKey(BrushKeys.L3);
                    else
                        item.SetBorderBrushKey(BrushKeys.L1);
                    k++;
                }
                _lastSelIndex = index;
            }
        }
        /// <summary>
        /// Runs when the user or code changes a cell's period. Choosing trend builds the trend
        /// widget on first use, shows the trend container, hides the candle container and records
        /// the cell in _trendShowIndex. Any other period builds the candle widget if needed, swaps
        /// the containers the other way and sets the candle chart's module_period, so one candle
        /// chart serves every non-trend period of the cell.
        /// </summary>
        private void PeriodMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //周期切换时 设置是否显示分时量  设置indicatorIds
            if (isLoadPeriodCmb) return;
            ComboBox curChartPeriodCmb = sender as ComboBox;
            int index = _periodCmbList.IndexOf(curChartPeriodCmb);
            if (index < 0)
                return;
            Period _period = (curChartPeriodCmb.SelectedItem as ComboBoxItem).Tag as Period;
            if (_period == Periods.trend)
            {
                if (!_trendContainerList[index].IsExsistChartGroup)
                {
                    _trendContainerList[index].MakeWidget();
                }
                _trendContainerList[index].Visibility = Visibility.Visible;
                _candleContainerList[index].Visibility = Visibility.Collapsed;
                this._trendShowIndex = index;
            }
            else
            {
                // Leaving trend clears the record only when this cell held it, so a record held by
                // another cell is kept.
                if (_trendShowIndex == index)
                    _trendShowIndex = -1;
                if (!_candleContainerList[index].IsExsistChartGroup)
                {
                    _candleContainerList[index].MakeWidget();
                }
                _trendContainerList[index].Visibility = Visibility.Collapsed;
                _candleContainerList[index].Visibility = Visibility.Visible;
                (_candleContainerList[index].ChartGroup as IRefactoryChartGroup).module_period = _period;
            }
        }
        /// <summary>
        /// After the drop-down closes, focus returns to the chart for the chosen period, so arrow
        /// keys reach the chart and not the combo.
        /// </summary>
        private void PeriodMenu_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox curChartPeriodCmb = sender as ComboBox;
            int index = _periodCmbList.IndexOf(curChartPeriodCmb);
            if (index < 0)
                return;
            if (curChartPeriodCmb.SelectedItem == null)
                return;
            Period _period = (curChartPeriodCmb.SelectedItem as ComboBoxItem).Tag as Period;
            if (_period == Periods.trend)
                _trendList[index].Focus();
            else
                _candleList[index].Focus();
        }
        /// <summary>
        /// Saves settings when the grid is hidden. When it is shown, the page's default candle
        /// indicators are restored first and then the layout is read again. That builds any newly
        /// visible cells and leaves cells that already exist as they are.
        /// </summary>
        private void Gird_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                SaveParamter();
            }
            else
            {
                SetCandleIndicators();
                LoadParamter();
            }
        }

        /// <summary>
        /// Applies the page's default candle indicator ids from IndicatorConfig to every candle
        /// widget. Entries still null, or widgets that do not implement IIndicatorManage, are
        /// skipped by the null-conditional call, and pages without an entry keep their indicators.
        /// </summary>
        private void SetCandleIndicators()
        {
            if (Privotec.Sdk.IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic.TryGetValue(
                this._pageName,
                out var defaultIndicatorIds))
            {
                foreach (var widget in this._candleList)
                {
                    (widget as IIndicatorManage)?.RestoreDefaultIndicators(defaultIndicatorIds);
                }
            }
        }

        /// <summary>
        /// Each mouse move over the group copies the hovered chart's cross line into the other
        /// cells again.
        /// </summary>
        private void MultiPeriodChartGroup_MouseMove(object sender, MouseEventArgs e)
        {
            SetShadow();
        }
        /// <summary>
        /// Left and Right keys move the cross line in the focused chart, so the mirrored lines are
        /// refreshed too.
        /// </summary>
        private void MultiPeriodChartGroupHotKeyHandle(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                SetShadow();
            }
        }

        /// <summary>
        /// Indicator keys given to new trend charts as AllIndicatorKeys; when this is null,
        /// MakeTrendChartGroup falls back to the trend volume indicator alone. Setting it affects
        /// only charts created afterwards.
        /// </summary>
        private HashSet<string> _trendIndicatorKeys;
        /// <summary>
        /// 存储量能指标是否展示会过程中设置的指标
        /// </summary>
        public HashSet<string> TrendIndicatorKeys { get => _trendIndicatorKeys; set => _trendIndicatorKeys = value; }
        /// <summary>
        /// Returns the zero-based last visible row and column, in the form SetRowColVisibility
        /// takes. It finds the first zero-sized row or column and subtracts one from its position,
        /// or keeps 3 when none has zero size. Example: rows sized star, star, 0, 0 stop at i=2 and
        /// give 1. When row 0 has zero size the result is -1, which SaveParamter checks before
        /// writing.
        /// </summary>
        public int[] Layout
        {
            get
            {
                int rowCount = 3, colCount = 3;
                for (int i = 0; i < _mainGrid.RowDefinitions.Count; i++)
                {
                    if (_mainGrid.RowDefinitions[i].Height == new GridLength(0))
                    {
                        rowCount = i - 1;
                        break;
                    }
                }
                for (int j = 0; j < _mainGrid.ColumnDefinitions.Count; j++)
                {
                    if (_mainGrid.ColumnDefinitions[j].Width == new GridLength(0))
                    {
                        colCount = j - 1;
                        break;
                    }
                }
                return new int[] { rowCount, colCount };
            }
        }
        private void LoadPeriods()
        {
            // Gets the full period list from Helpers, drops tick and sorts the rest, then puts
            // trend at the front if it is missing, so every combo offers the intraday chart.
            List<Period> listAllPeriods = Helpers.GetAllPeiods(true,true);

            //去掉一些不支持的周期
            listAllPeriods.Remove(Periods.tick);

            //按顺排序
            _periodList = Helpers.SortListPeriod(listAllPeriods);

            if (_periodList.IndexOf(Periods.trend) < 0)
            {
                _periodList.Insert(0, Periods.trend);
            }
        }
        /// <summary>
        /// Builds one period combo at the top-left of a cell, with the title bar's height and the
        /// small font. It wires the selection and drop-down handlers and fills the combo from
        /// _periodList.
        /// </summary>
        private ComboBox InitCombox()
        {
            ComboBox periodMenu = new ComboBox();
            periodMenu.VerticalAlignment = VerticalAlignment.Top;
            periodMenu.HorizontalAlignment = HorizontalAlignment.Left;
            periodMenu.Width = _periodCmbWidth;
            periodMenu.Height = ChartHelpers.TitleBarHeight;
            periodMenu.SetFontSizeKey("FontSize.Smaller");
            periodMenu.VerticalContentAlignment = VerticalAlignment.Center;
            periodMenu.SelectionChanged += PeriodMenu_SelectionChanged;
            periodMenu.DropDownClosed += PeriodMenu_DropDownClosed;
            periodMenu.DropDownOpened += PeriodMenu_DropDownOpened;
            ComboBoxExtension.SetComboBoxAutoScroll(periodMenu);
            InitComboBoxItem(periodMenu);
            return periodMenu;
        }

        /// <summary>
        /// When a combo opens, its trend entry stays visible only if no cell currently shows a
        /// visible trend chart or that cell uses this same combo, so the intraday chart appears in
        /// at most one cell at a time. When several trend widgets are visible, the last one in the
        /// loop decides.
        /// </summary>
        private void PeriodMenu_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox curChartPeriodCmb = sender as ComboBox;
            if (curChartPeriodCmb != null)
            {
                ComboBox trendPeriodCmb = null;
                int k = 0;
                // k counts only visible widgets in _allWidgetList order. The combo is found by the
                // widget's cell index in _trendList.
                for (int i = 0; i < _allWidgetList.Count; i++)
                {
                    if (_allWidgetList[i].IsVisible)
                    {
                        int cell = _trendList.IndexOf(_allWidgetList[i]);
                        if (cell >= 0)
                            trendPeriodCmb = _periodCmbList[cell];
                        k++;
                    }
                }
                foreach (ComboBoxItem item in curChartPeriodCmb.Items)
                {
                    var period = item.Tag as Period;
                    if (period != null && period == Periods.trend)
                    {
                        if (trendPeriodCmb == null || trendPeriodCmb == curChartPeriodCmb)
                        {
                            item.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            item.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one item per period in _periodList with the Period in Tag, skipping second periods
        /// when the current security's market does not support them. Trend gets a fixed label and
        /// every other item uses the period's ToString. The items cannot take focus, so keys keep
        /// reaching the charts.
        /// </summary>
        private void InitComboBoxItem(ComboBox periodMenu)
        {
            bool supportSecond = security.Market.IsSupportSecondPeriod();
            foreach (var periodItem in _periodList)
            {
                if (!supportSecond && periodItem.IsSecond)
                    continue;

                if (periodItem == Periods.trend)
                {
                    ComboBoxItem item = new ComboBoxItem
                    {
                        Tag = periodItem,
                        Content = "分时",
                        //设置不会响应键盘
                        Focusable = false,
                        IsTabStop=false
                    };

                    periodMenu.Items.Add(item);
                }
                else
                {
                    ComboBoxItem item = new ComboBoxItem
                    {
                        Tag = periodItem,
                        Content = periodItem.ToString(),
                        Focusable=false,
                        IsTabStop = false
                    };

                    periodMenu.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Selects the item whose Tag equals the period. If none matches and the combo has no
        /// selection yet, the item at index 1 is selected; a combo that already has a selection
        /// keeps it. Any change raises PeriodMenu_SelectionChanged unless isLoadPeriodCmb is set.
        /// </summary>
        private void SetComboBoxPeriod(ComboBox periodMenu, Period period)
        {
            foreach (ComboBoxItem item in periodMenu.Items)
            {
                if ((item.Tag as Period) == period)
                {
                    periodMenu.SelectedItem = item;
                    return;
                }
            }
            if (periodMenu.SelectedIndex == -1) //还没设默认值
                periodMenu.SelectedIndex = 1;
        }
        /// <summary>
        /// Writes each created widget's settings to the section MutilPeriod_&lt;cell index&gt;,
        /// then writes the layout. A trend widget stores its indicator names, sizes, shortcut
        /// indicator lists and IsShowTrend; a candle widget stores its period name and the candle
        /// equivalents. Both widgets of a cell share one section with different keys. Exceptions
        /// are logged and not rethrown, so a failed save does not stop the grid from hiding.
        /// </summary>
        public void SaveParamter()
        {
            try
            {
                foreach (var item in _allWidgetList)
                {
                    int i = -1;
                    if (_trendList.Contains(item))
                    {
                        i = _trendList.IndexOf(item);
                        string section = "MutilPeriod_" + i.ToString();
                        WinApi.WritePrivateProfileString(section, "TrendSelectIndex", (item as IIndictorKeysSettable).SelectIndicatorName, _filePath);
                        WinApi.WritePrivateProfileString(section, "TrendSelectSize", (item as IIndictorKeysSettable).SelectIndicatorSize, _filePath);
                        WinApi.WritePrivateProfileString(section, "trend_main_indicator_last_visible", (item as IChartGroupForMultiChart).TrendMainShortCutKeyIndicators, _filePath);
                        WinApi.WritePrivateProfileString(section, "trend_vice_indicator_last_visible", (item as IChartGroupForMultiChart).TrendViceShortCutKeyIndicators, _filePath);

                        if (this._trendShowIndex == i)
                            WinApi.WritePrivateProfileString(section, "IsShowTrend", "True", _filePath);
                        else
                            WinApi.WritePrivateProfileString(section, "IsShowTrend", "False", _filePath);
                    }
                    else if (_candleList.Contains(item))
                    {
                        i = _candleList.IndexOf(item);
                        string section = "MutilPeriod_" + i.ToString();
                        WinApi.WritePrivateProfileString(section, "CandlePeriod", ((item as IRefactoryChartGroup).module_period).ToString(), _filePath);
                        WinApi.WritePrivateProfileString(section, "CandleSelectIndex", (item as IIndictorKeysSettable).SelectIndicatorName, _filePath);
                        WinApi.WritePrivateProfileString(section, "CandleSelectSize", (item as IIndictorKeysSettable).SelectIndicatorSize, _filePath);
                        WinApi.WritePrivateProfileString(section, "candle_main_indicator_last_visible", (item as IChartGroupForMultiChart).CandleMainShortCutKeyIndicators, _filePath);
                        WinApi.WritePrivateProfileString(section, "candle_vice_indicator_last_visible", (item as IChartGroupForMultiChart).CandleViceShortCutKeyIndicators, _filePath);
                    }
                }
                // Skipped when Layout reports -1, which happens while the first row or column has
                // zero size, for example before any layout has been applied.
                if (Layout[0] >= 0 && Layout[1] >= 0)
                    WinApi.WritePrivateProfileString("Config", "MutilCount", Layout[0].ToString() + "-" + Layout[1].ToString(), _filePath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "MultiPeriodChartGroup.SaveParamter", "");
            }
        }
        /// <summary>
        /// 多周期相关
        /// 多图模式与通用图重构所用配置文件进行兼容
        /// </summary>
        public void LoadParamter()
        {
            // Reads MutilCount and applies the layout it describes. The usual form is last row and
            // column indices joined by a dash. A value without a dash is first converted by
            // CopySection, but the flag is not read again, so the mapping below still sees that
            // value: 2 gives one row of two, 1_2 gives two rows of one, and anything else gives
            // two by two.
            try
            {
                // There is nothing to lay out before the Loaded handler has created the borders.
                if (_borderList.Count == 0)
                    return;
                //1. 解析配置文件，转化为IniDictionary格式
                var mutiCountInitFlag = IniHelpers.GetPrivateProfileString(
                    PrivotecHelper.ParseIniFile(this._filePath, ParseIniFlag.FileNotAllContentExsit),
                    "Config",
                    "MutilCount",
                    "1-1");
                //2.检查及检查合并 MutilPeriod_2_4,MutilPeriod_3_5
                if (!mutiCountInitFlag.Contains("-"))
                {
                    // 转换为四个图
                    CopySection();
                    //更新MutilPeriod_x
                    var reparsedDict = PrivotecHelper.ParseIniFile(this._filePath, ParseIniFlag.FileNotAllContentExsit);
               
                }
                //3. 根据目标布局设置行列数并加载图组

                if (mutiCountInitFlag.Contains("-"))
                {
                    // Example: 1-2 splits into 1 and 2, so SetRowColVisibility shows rows 0 to 1
                    // and columns 0 to 2, two rows of three. A part that does not parse is left at
                    // 0.
                    var rowcol = mutiCountInitFlag.Split('-');
                    int.TryParse(rowcol[0], out var rowCount);
                    int.TryParse(rowcol[1], out var colCount);
                    SetRowColVisibility(rowCount, colCount);
                }
                else if (mutiCountInitFlag == "2")
                    SetRowColVisibility(0, 1);
                else if (mutiCountInitFlag == "1_2")
                    SetRowColVisibility(1, 0);
                else
                    SetRowColVisibility(1, 1);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }
        /// <summary>
        /// 生成分时图组
        /// </summary>
        /// <param name="sectionName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private Widget MakeTrendChartGroup(string sectionName,int index)
        {
            // Factory handed to the cell's trend container. It creates a trend-family chart group
            // through the module host, sets it up for multi-period use, registers the context menu
            // and component functions, copies the parent's security, and stores the widget at
            // _trendList[index] and in _allWidgetList. All of this happens only when the widget
            // implements IRefactoryChartGroup; otherwise the widget is returned without being
            // listed.
            IChartGroupAgent trendAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup, this.GetOwnerWindow()) as IChartGroupAgent;
            IComponentAgent trendComponent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent, null) as IComponentAgent;
            Widget trendWidget = trendAgent.MakeChartGroup(ChartFamily.Trend) as Widget;
          
            trendWidget.CastGroup = WidgetGroups.InLayout;
            IRefactoryChartGroup refactoryGroup = trendWidget as IRefactoryChartGroup;
            if (refactoryGroup != null)
            {
                refactoryGroup.IsAllowDeputyDrag = true;

                refactoryGroup.ChartGroupType = ChartGroupBusType.Quote_Trend_MultiPeriod;
                refactoryGroup.SubPageName = _pageName;
                refactoryGroup.IsShowMainChartBtn = false;
                //分时显示指标折叠板
                refactoryGroup.OuterSetIndicatorPanelVisible(AppService.ConfigAccessor.Get<ChartShowConfig>(null).IsShowIndicatorPanel, true);
                // Keys set through TrendIndicatorKeys take priority; otherwise only trend volume
                // is available. AllIndicatorKeys is set before InitializeLayout and
                // OpenedIndicatorKeys after it.
                if (_trendIndicatorKeys != null)
                    refactoryGroup.AllIndicatorKeys = _trendIndicatorKeys;
                else
                    refactoryGroup.AllIndicatorKeys = new HashSet<string> { IndicatorIds.TrendVolumeIndicatorId };
                refactoryGroup.is_have_cross_line = true;
                refactoryGroup.InitializeLayout();

                refactoryGroup.OpenedIndicatorKeys = new HashSet<string> { IndicatorIds.TrendVolumeIndicatorId, IndicatorIds.TrendAverageIndicatorId };

                (trendWidget as IChartGroupForMultiChart).SetTitleEmptyWidth(_periodCmbWidth, true);
                (trendWidget as IChartGroupForMultiChart).ShowSimpleTrendTitle = true;
                // The visibility and period-change events link the chart back to focus handling
                // and to the cell's combo box.
                trendWidget.IsVisibleChanged += ChartGroup_IsVisibleChanged;
                (trendWidget as IChartChangePeriodEvent).ChartChangePeriodEventHandler += MultiPeriodChartGroup_ChartChangePeriodEventHandler;

                // The function list is filled by the context-menu binding and then by the
                // component-type setup, both through ref, and is registered on the chart in one
                // call.
                var functionids = new List<IChartFunction>();
                trendComponent.BindChartGroupContextMenu(trendWidget as IRefactoryChartGroup, FuturesPageHelper.BaseMenuList, ref functionids);
                trendComponent.InitFunctionByComponentType(ChartFamily.Trend, this._trendTypeList, ref functionids, true, false);
                trendComponent.RegisterFunctionByComponentType(trendWidget as IChartRegisterable, functionids);

                (trendWidget as ISecuritySettable).security = (_parentWidget as ISecuritySettable).security;
                trendWidget.PreviewMouseLeftButtonDown += ChartGroup_PreviewMouseLeftButtonDown;
                // Stored by cell index so that selection, focus and saving can find the cell from
                // the widget.
                _trendList[index] = trendWidget;
                this._allWidgetList.Add(trendWidget);
            }
            return trendWidget;
        }
        /// <summary>
        /// 生成K线组
        /// </summary>
        /// <returns></returns>
        private Widget MakeCandleChartGroup(string sectionName,int index)
        {
            // Factory handed to the cell's candle container, following the same steps as
            // MakeTrendChartGroup for the candle family. Unlike the trend factory it casts without
            // null checks, uses the multi-period context menu list, hides the indicator manager
            // and keeps its zoom memory per multi-period view.
            IChartGroupAgent candleAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup, this.GetOwnerWindow()) as IChartGroupAgent;
            IComponentAgent candleComponent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent, null) as IComponentAgent;
            Widget candleWidget = candleAgent.MakeChartGroup(ChartFamily.Candle) as Widget;

            (candleWidget as IRefactoryChartGroup).IsAllowDeputyDrag = true;
            (candleWidget as IRefactoryChartGroup).is_have_cross_line = true;
            (candleWidget as IRefactoryChartGroup).ChartGroupType = ChartGroupBusType.Quote_Trend_MultiPeriod;
            (candleWidget as IRefactoryChartGroup).InitializeLayout();
            candleWidget.CastGroup = WidgetGroups.InLayout;
            (candleWidget as IRefactoryChartGroup).SubPageName = _pageName;
            (candleWidget as IRefactoryChartGroup).IsShowMainChartBtn = false;
            (candleWidget as IRefactoryChartGroup).OuterSetIndicatorPanelVisible(AppService.ConfigAccessor.Get<ChartShowConfig>(null).IsShowIndicatorPanel, true);

            // Pages listed in IndicatorConfig get their own candle indicator set; other pages get
            // only candle and candle volume. SetCandleIndicators applies the same page defaults
            // again each time the grid becomes visible.
            if (Privotec.Sdk.IndicatorConfig.Instance.PageNameToCandleIndicatorIdsDic.TryGetValue(this._pageName, out var indicatorIds))
            {
                (candleWidget as IRefactoryChartGroup).AllIndicatorKeys = indicatorIds;
            }
            else
            {

                (candleWidget as IRefactoryChartGroup).AllIndicatorKeys = new HashSet<string>
                    {
                        IndicatorIds.CandleIndicatorId,
                        IndicatorIds.CandleVolumeIndicatorId,
                    };
            }



            (candleWidget as IRefactoryChartGroup).OpenedIndicatorKeys =
              new HashSet<string> { IndicatorIds.CandleVolumeIndicatorId, IndicatorIds.CandleMaIndicatorId };
            (candleWidget as IRefactoryChartGroup).IsShowIndicatorManage = false;
            (candleWidget as IChartGroupForMultiChart).SetTitleEmptyWidth(_periodCmbWidth, true);
            (candleWidget as IChartGroupForMultiChart).ShowSimpleCandleTitle = true;
            (candleWidget as ICandleChartGroupSettable).ZoomIndexMemoryType = ZoomIndexMemoryTypes.ForMultiPeriod;

            // Same ref-filled function list pattern as the trend factory, here with the candle
            // component types.
            var cfids = new List<IChartFunction>();
            candleComponent.BindChartGroupContextMenu(candleWidget as IRefactoryChartGroup, FuturesPageHelper.MultiPeriodMenuList, ref cfids);
            candleComponent.InitFunctionByComponentType(ChartFamily.Candle, this._candleTypeList, ref cfids, true, false);
            candleComponent.RegisterFunctionByComponentType(candleWidget as IChartRegisterable, cfids);
            candleWidget.IsVisibleChanged += ChartGroup_IsVisibleChanged;

            (candleWidget as IChartChangePeriodEvent).ChartChangePeriodEventHandler += MultiPeriodChartGroup_ChartChangePeriodEventHandler;
            (candleWidget as ISecuritySettable).security = (_parentWidget as ISecuritySettable).security;
            candleWidget.PreviewMouseLeftButtonDown += ChartGroup_PreviewMouseLeftButtonDown;
            // Placed in the cell slot before returning, so SetDefaultConfig, which runs after the
            // combo selection, can find it.
            _candleList[index] = candleWidget;
            this._allWidgetList.Add(candleWidget);
            return candleWidget;
        }

        /// <summary>
        /// Builds the contents of one cell: a period combo and two lazy containers, one per chart
        /// family, both keyed to the section MutilPeriod_&lt;index&gt;. The charts themselves are
        /// created later through the factory delegates.
        /// </summary>
        private void MakeChartGroup(int index)
        {
            IChartGroupAgent trendAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup, this.GetOwnerWindow()) as IChartGroupAgent;
            IComponentAgent trendComponent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent, null) as IComponentAgent;

            var periodMenu = InitCombox();
            _periodCmbList[index] = periodMenu;

            MultiPeriodChartContainer trendContainer = new MultiPeriodChartContainer("MutilPeriod_" + index.ToString(), index,MakeTrendChartGroup);
            MultiPeriodChartContainer candleContainer = new MultiPeriodChartContainer("MutilPeriod_" + index.ToString(), index, MakeCandleChartGroup);
            _trendContainerList[index] = trendContainer;
            _candleContainerList[index] = candleContainer;

            Grid grid = new Grid();
            grid.Children.Add(trendContainer);
            grid.Children.Add(candleContainer);
            grid.Children.Add(periodMenu);
            // A Z-index of 100 keeps the combo above both containers, so it stays clickable over
            // the chart title.
            Panel.SetZIndex(periodMenu, 100);

            // Setting the border's child puts the cell on screen; SetRowColVisibility has already
            // set the border's visibility.
            _borderList[index].Child = grid;
        }

        /// <summary>
        /// Keeps the cell's combo in step when a chart changes its own period. The sender is looked
        /// up among trend widgets and then candle widgets to find the cell, and the period is
        /// matched by name in _periodList. Setting the combo raises PeriodMenu_SelectionChanged,
        /// which may switch the cell between trend and candle.
        /// </summary>
        private void MultiPeriodChartGroup_ChartChangePeriodEventHandler(object sender, string periodName, int periodID)
        {
            Widget curChartGroup = sender as Widget;

            if (curChartGroup != null)
            {
                //判断选择周期的row&col
                int k = _trendList.FindIndex(x => x == curChartGroup);
                if (k == -1)
                    k = _candleList.FindIndex(x => x == curChartGroup);
                if (k != -1)
                {
                    int i = _periodList.FindIndex(x => x.name == periodName);
                    SetComboBoxPeriod(this._periodCmbList[k], this._periodList[i]);
                }
            }
            
        }
        /// <summary>
        /// 复制多周期配置
        /// </summary>
        private void CopySection()
        {
            // Runs only when both MutilPeriod_2 and MutilPeriod_3 exist. It moves them to
            // MutilPeriod_4 and MutilPeriod_5, the first two cells of the second row under
            // row*4+column indexing.
            var dic = PrivotecHelper.ParseIniFile(this._filePath, ParseIniFlag.FileNotAllContentExsit);
            // 如果没有MutliPeriod，则不做转换
            if (!dic.ContainsKey("MutilPeriod_2") || !dic.ContainsKey("MutilPeriod_3"))
            {
                return;
            }

            //四图拷贝以次项2 3 -> 4 5
            if (dic.ContainsKey("MutilPeriod_2"))
            {
                SaveMultiPeriodConfig("MutilPeriod_2", "MutilPeriod_4", dic);
            }

            if (dic.ContainsKey("MutilPeriod_3"))
            {
                SaveMultiPeriodConfig("MutilPeriod_3", "MutilPeriod_5", dic);
            }

        }
        /// <summary>
        /// 对多周期配置文件进行拷贝，
        /// </summary>
        /// <param name="sourcePeriod"></param>
        /// <param name="targetPeriod"></param>
        /// <param name="dic"></param>
        private void SaveMultiPeriodConfig(string sourcePeriod,string targetPeriod, IniDictionary dic)
        {
            // Reads the ten per-cell keys from the parsed dictionary with empty defaults and
            // writes them to the target section on disk. The source section is then removed by
            // writing a null key and value, which the Win32 profile API treats as deleting the
            // whole section.
            var trendSelectIndex = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "TrendSelectIndex", "");
            var trendSelectSize = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "TrendSelectSize", "");
            var isShowTrend = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "IsShowTrend", "");
            var candlePeriod = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "CandlePeriod", "");
            var candleSelectIndex = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "CandleSelectIndex", "");
            var candleSelectSize = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "CandleSelectSize", "");
            var trendMainShortCutKeyIndicators = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "trend_main_indicator_last_visible", "");
            var trendViceShortCutKeyIndicators = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "trend_vice_indicator_last_visible", "");
            var candleMainShortCutKeyIndicators = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "candle_main_indicator_last_visible", "");
            var candleViceShortCutKeyIndicators = IniHelpers.GetPrivateProfileString(dic, sourcePeriod, "candle_vice_indicator_last_visible", "");

            WinApi.WritePrivateProfileString(targetPeriod, "TrendSelectIndex", trendSelectIndex, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "TrendSelectSize", trendSelectSize, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "IsShowTrend", isShowTrend, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "CandlePeriod", candlePeriod, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "CandleSelectIndex", candleSelectIndex, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "CandleSelectSize", candleSelectSize, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "trend_main_indicator_last_visible", trendMainShortCutKeyIndicators, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "trend_vice_indicator_last_visible", trendViceShortCutKeyIndicators, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "candle_main_indicator_last_visible", candleMainShortCutKeyIndicators, _filePath);
            WinApi.WritePrivateProfileString(targetPeriod, "candle_vice_indicator_last_visible", candleViceShortCutKeyIndicators, _filePath);

            //清除旧的配置
            WinApi.WritePrivateProfileString(sourcePeriod, null, null, _filePath);
        }

        /// <summary>
        /// Copies the cross line of the hovered chart into every other visible cell. The source is
        /// the first visible widget under the mouse with its cross line on; if there is none,
        /// nothing changes. Each other widget that is visible, has a non-zero size and is not under
        /// the mouse either hides its cross line or is moved to the source's time.
        /// </summary>
        private void SetShadow()
        {
            Widget curChartGroup = null;
            foreach (Widget item in _allWidgetList)
            {
                if (item.IsVisible && item.IsMouseOver && (item as IRefactoryChartGroup).menu_is_show_cross_line)
                {
                    curChartGroup = item;
                    break;
                }
            }

            if (curChartGroup == null)
                return;

            foreach (Widget widget in _allWidgetList)
            {
                if (widget.IsVisible && widget.ActualWidth > 0 && widget.ActualHeight > 0 && !widget.IsMouseOver)
                {
                    DateTime time = (curChartGroup as IChartGroupForMultiChart).GetCrossDateTime();
                    // Year 1 is the year of default(DateTime), meaning the source chart has no
                    // cross time to share.
                    if (time.Year == 1)
                    {
                        (widget as IChartGroupForMultiChart).SetShadowEnable(false);
                        (widget as IChartGroupForMultiChart).HideCrossLines();
                        continue;
                    }
                    if ((curChartGroup as IChartGroupForMultiChart).IsOutPlotRange())
                    {
                        (widget as IChartGroupForMultiChart).SetShadowEnable(false);
                        (widget as IChartGroupForMultiChart).HideCrossLines();
                        continue;
                    }

                    // The target gets the previous bar time, the cross time, the source period
                    // and, when the source can supply it, the trade-day time, so charts of other
                    // periods can find the matching bar.
                    DateTime preTime = (curChartGroup as IChartGroupForMultiChart).GetPreDateTime(time);
                    Period curPeriod = (curChartGroup as IRefactoryChartGroup).module_period;
                    DateTime tradeDayTime = time;
                    if (curChartGroup is ITradeDayGettable)
                    {
                        tradeDayTime = (curChartGroup as ITradeDayGettable).GetTradeDayDateTime(time);
                    }
                    (widget as IRefactoryChartGroup).menu_is_show_cross_line = true;
                    (widget as IChartGroupForMultiChart).MoveToDate(preTime, time, curPeriod, tradeDayTime, false, true);
                }
            }
        }

        /// <summary>
        /// 设置行列数
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        private void SetRowColVisibility(int rowCount, int colCount)
        {
            // Shows rows 0 to rowCount and columns 0 to colCount at equal star sizes and collapses
            // everything else; both values are last indices from 0 to 3. Example: rowCount 1 and
            // colCount 2 make borders 0, 1, 2, 4, 5 and 6 visible. Cells never built before are
            // then queued for construction. Returns at once if the borders do not exist yet.
            if (_borderList.Count == 0)
                return;
            foreach (RowDefinition row in _mainGrid.RowDefinitions)
                row.Height = new GridLength(0);
            foreach (ColumnDefinition column in _mainGrid.ColumnDefinitions)
                column.Width = new GridLength(0);

            foreach (var border in _borderList)
            {
                border.Visibility = Visibility.Collapsed;
            }
            // The border index is i*4+j, the same row-major order used when the borders were
            // created.
            for (int i = 0; i < rowCount + 1; i++)
            {
                for (int j = 0; j < colCount + 1; j++)
                {
                    _borderList[i * 4 + j].Visibility = Visibility.Visible;
                    _mainGrid.ColumnDefinitions[j].Width = new GridLength(1, GridUnitType.Star);
                }
                _mainGrid.RowDefinitions[i].Height = new GridLength(1, GridUnitType.Star);
            }
            int col = 0;

            //由于无法确定MainWindow下的issetting文件目录，保存Usr配置时都是基于工作路径。必须将配置文件目录缓存下来
            var fileParamDic = PrivotecHelper.ParseIniFile(this._filePath, ParseIniFlag.FileNotAllContentExsit);
            // Walks the cells in row-major order, stops at the first row past the layout and skips
            // cells past colCount in each row. Each cell whose candle container is still null is
            // built at ApplicationIdle priority, after pending layout and input work. The INI
            // dictionary parsed above is captured and shared by every queued build.
            for (int i = 0; i < 16; i++)
            {
                int index = i;
                int row = i / 4;
                col = i % 4;
                if (row >= rowCount + 1)
                    break;
                if (col < colCount + 1)
                {
                    if (_candleContainerList[index] == null)
                        base.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate ()
                        {
                            //使用try catch 导致app卡死，修改为if 并且将 MakeChartGroup改为异步调用分时图不显示bug
                            MakeChartGroup(index);

                            // Runs straight after the cell is built, because it selects the period
                            // that makes a container create its chart and then reads that chart
                            // back.
                            SetDefaultConfig(index, fileParamDic);
                        });
                }
            }
        }
        /// <summary>
        /// 兼容分时量能
        /// </summary>
        /// <param name="trendOpenedIndicator"></param>
        private void ComptibleTrendAverage(ref string trendOpenedIndicator)
        {
            //量能兼容
            var tradeAverageConfigKey = _ownerWindow?.TrendAverageComptibleInstance.MultiPeriod + "/" + _pageName;
            // The marker key joins the owner window's MultiPeriod value with the page name. A
            // stored true, or any other non-empty value, leaves the list unchanged. Only when the
            // key has no value yet and the global time-average setting is on is the trend average
            // id appended; the marker is then saved, so this runs once per key.
            var tradeAverageConfigValue = _ownerWindow?.TrendAverageComptibleInstance.GetConfig(tradeAverageConfigKey);
            if ("true".Equals(tradeAverageConfigValue, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (string.IsNullOrEmpty(tradeAverageConfigValue))
            {
                if (AppService.ConfigAccessor.Get<ChartShowConfig>(null).TimeAverageStatus)
                {
                    if (!trendOpenedIndicator.Contains(IndicatorIds.TrendAverageIndicatorId))
                    {
                        // Example: an empty list becomes just the id, a list ending in a comma
                        // gets the id appended directly, and A becomes A, a comma, then the id.
                        if (trendOpenedIndicator.EndsWith(",") || trendOpenedIndicator.Length == 0)
                        {
                            trendOpenedIndicator = trendOpenedIndicator + IndicatorIds.TrendAverageIndicatorId;
                        }
                        else
                        {
                            trendOpenedIndicator = trendOpenedIndicator + "," + IndicatorIds.TrendAverageIndicatorId;
                        }
                    }

                }
                _ownerWindow?.TrendAverageComptibleInstance.SaveConfig(tradeAverageConfigKey);
            }
        }

        /// <summary>
        /// 自选股页面，点击独立图跳转到全屏图周期不对 & 多周期图表展示不对
        /// </summary>
        /// <param name="index"></param>
        /// <param name="fileParamDic"></param>
        private void SetDefaultConfig(int index, IniDictionary fileParamDic)
        {
            // With no parsed settings at all, the cell only gets its default period from
            // _periodsList, for example trend for cell 0 and day for cell 1.
            if (fileParamDic==null || fileParamDic.Keys.Count == 0)
            {
                SetComboBoxPeriod(_periodCmbList[index], _periodsList[index]);
                return;
            }
            var section = "MutilPeriod_" + index.ToString();
            // A cell shows the trend chart when its section says IsShowTrend=True, or when it is
            // cell 0 and section 0 does not exist yet. Otherwise it gets a candle period.
            if (IniHelpers.GetPrivateProfileString(fileParamDic, section, "IsShowTrend", "") == "True"
                || (index == 0 && !fileParamDic.ContainsKey("MutilPeriod_0")))
            {
                // Selecting the period first lets PeriodMenu_SelectionChanged ask the container to
                // make its widget when it has none. _trendList is read only after that and may
                // still be null, in which case the other settings are skipped.
                SetComboBoxPeriod(_periodCmbList[index], Periods.trend);
                Widget trendWidget = _trendList[index];
                if (trendWidget == null)
                    return;
                // A missing key yields DefaultSectionVal. A stored value, even an empty one, goes
                // through the average-indicator compatibility step and is then applied.
                string iniValue = IniHelpers.GetPrivateProfileString(fileParamDic, section, "TrendSelectIndex", DefaultSectionVal);
                if (!iniValue.Equals(DefaultSectionVal))
                {
                    ComptibleTrendAverage(ref iniValue);
                    (trendWidget as IIndictorKeysSettable).SelectIndicatorName = iniValue;
                }
                else
                {
                    //设置到通用里
                    var trendOpenedIndicator = "";
                    // With no stored value the compatibility step still runs on an empty list so
                    // its once-per-page marker is recorded; the resulting list is not applied.
                    ComptibleTrendAverage(ref trendOpenedIndicator);
                }
                var trendOpenedIndicatorSize = IniHelpers.GetPrivateProfileString(fileParamDic, section, "TrendSelectSize", "");
                if (!string.IsNullOrEmpty(trendOpenedIndicatorSize))
                {
                    (trendWidget as IIndictorKeysSettable).SelectIndicatorSize = trendOpenedIndicatorSize.ToString();
                }
                var trend_main_indicator_last_visible = IniHelpers.GetPrivateProfileString(fileParamDic, section, "trend_main_indicator_last_visible", "");
                if (!string.IsNullOrEmpty(trend_main_indicator_last_visible))
                {
                    (trendWidget as IChartGroupForMultiChart).TrendMainShortCutKeyIndicators = trend_main_indicator_last_visible;
                }
                var trend_vice_indicator_last_visible = IniHelpers.GetPrivateProfileString(fileParamDic, section, "trend_vice_indicator_last_visible", "");
                if (!string.IsNullOrEmpty(trend_vice_indicator_last_visible))
                {
                    (trendWidget as IChartGroupForMultiChart).TrendViceShortCutKeyIndicators = trend_vice_indicator_last_visible;
                }
            }
            else
            {
                //匹配周期
                var candlePeriod = IniHelpers.GetPrivateProfileString(fileParamDic, section, "CandlePeriod", "");
                // Stored names are matched against _periodList by name. A match that is a second
                // period on a market without second periods falls back to day, and so does a name
                // with no match. An empty value uses the cell's default from _periodsList.
                Period curPeriod = Periods.day;
                if (!string.IsNullOrEmpty(candlePeriod))
                {
                    foreach (var item in _periodList)
                    {
                        if (item.name.ToString() == candlePeriod)
                        {
                            if ((item.IsSecond) && !security.Market.IsSupportSecondPeriod())
                            {
                                curPeriod = Periods.day;
                                break;
                            }
                            else
                            {
                                curPeriod = item;
                                break;
                            }
                        }
                    }

                }
                else
                {
                    curPeriod = _periodsList[index];
                }

                // As in the trend branch, the period is selected before the candle widget is read
                // from the list.
                SetComboBoxPeriod(_periodCmbList[index], curPeriod);

                Widget candleWidget = _candleList[index];
                if (candleWidget == null)
                    return;

                string iniValue = IniHelpers.GetPrivateProfileString(fileParamDic, section, "CandleSelectIndex", DefaultSectionVal);
                if (!iniValue.Equals(DefaultSectionVal))
                {
                    (candleWidget as IIndictorKeysSettable).SelectIndicatorName = iniValue.ToString();
                }
                else
                {
                    // Without a stored selection, the names of the currently opened indicator keys
                    // are joined, each followed by a comma, and applied; keys named A and B give
                    // A,B, for example. Keys without a name are left out, and nothing is set when
                    // no key is open.
                    var openedIndicatorKeys = (candleWidget as IIndictorKeysSettable).OpenedIndicatorKeys;
                    iniValue = string.Empty;
                    if (openedIndicatorKeys.Count > 0)
                    {
                        foreach (var openedIndicatorKey in openedIndicatorKeys)
                        {
                            var indicatorName = Privotec.Sdk.IndicatorConfig.GetIndicatorName(openedIndicatorKey);
                            if (!string.IsNullOrEmpty(indicatorName))
                            {
                                iniValue += indicatorName + ",";
                            }
                        }
                        // 开启指标为空时不进行设置指标
                        (candleWidget as IIndictorKeysSettable).SelectIndicatorName = iniValue.ToString();
                    }
                }
                iniValue = IniHelpers.GetPrivateProfileString(fileParamDic, section, "CandleSelectSize", "");
                if (!string.IsNullOrEmpty(iniValue))
                {
                    (candleWidget as IIndictorKeysSettable).SelectIndicatorSize = iniValue.ToString();
                }
                var candle_main_indicator_last_visible = IniHelpers.GetPrivateProfileString(fileParamDic, section, "candle_main_indicator_last_visible", "");
                if (!string.IsNullOrEmpty(candle_main_indicator_last_visible))
                {
                    (candleWidget as IChartGroupForMultiChart).CandleMainShortCutKeyIndicators = candle_main_indicator_last_visible;
                }
                var candle_vice_indicator_last_visible = IniHelpers.GetPrivateProfileString(fileParamDic, section, "candle_vice_indicator_last_visible", "");
                if (!string.IsNullOrEmpty(candle_vice_indicator_last_visible))
                {
                    (candleWidget as IChartGroupForMultiChart).CandleViceShortCutKeyIndicators = candle_vice_indicator_last_visible;
                }
            }
        }
        /// <summary>
        /// 发cbas
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        private void SendActionAboutMultiPeriod(int rowCount, int colCount)
        {
            // Turns the zero-based last indices back into counts and sends one action with a mode
            // label and an orientation. Example: SetColumnRow(2, 3) stores 1 and 2, which become 2
            // rows and 3 columns here and send 六图模式 with 左右. Layouts not listed, such as a single
            // cell, send nothing.
            rowCount++;
            colCount++;
            if (rowCount == 1 && colCount == 3)
                SendAction("三图模式", "左右");
            else if (rowCount == 3 && colCount == 1)
                SendAction("三图模式", "上下");
            else if (rowCount == 2 && colCount == 3)
                SendAction("六图模式", "左右");
            else if (rowCount == 3 && colCount == 2)
                SendAction("六图模式", "上下");
            else if (rowCount == 3 && colCount == 3)
                SendAction("九图模式", null);
            else if (rowCount == 4 && colCount == 1)
                SendAction("四图模式", "上下");
            else if (rowCount == 1 && colCount == 4)
                SendAction("四图模式", "左右");
            else if (rowCount == 2 && colCount == 4)
                SendAction("八图模式", "左右");
            else if (rowCount == 4 && colCount == 2)
                SendAction("八图模式", "上下");
            else if (rowCount == 4 && colCount == 3)
                SendAction("十二图模式", "上下");
            else if (rowCount == 3 && colCount == 4)
                SendAction("十二图模式", "左右");
            else if (rowCount == 4 && colCount == 4)
                SendAction("十六图模式", null);
            else if (colCount == 2 && rowCount == 1)
                SendAction("二图模式", "左右");
            else if (colCount == 1 && rowCount == 2)
                SendAction("二图模式", "上下");
            else if (colCount == 2 && rowCount == 2)
                SendAction("四图模式", null);
        }

        /// <summary>
        /// Sends the action through CbasControl.SendActionAnywhere with fixed page, input and
        /// burying values; the two labels go last, and param2 may be null.
        /// </summary>
        private void SendAction(string param1, string param2)
        {
            Privotec.Cbas.CbasControl.SendActionAnywhere(25109, Jalsavan.Sdk.PageNames.FavouritesPage, Privotec.Cbas.CbasKeyInput.NoneKey, Privotec.Cbas.CbasMouseInput.LeftButtonDown, Privotec.Cbas.CbasBurying.Default, null, "多周期图", param1, param2);
        }
        /// <summary>
        /// 提前请求交易日数据
        /// </summary>
        private void RequestTradeDateInBackground(Security sec)
        {
            // Null or bad securities are ignored. The request runs on the thread pool so the UI
            // thread is not held up, and its result is not used here.
            if (Security.IsNullOrBad(sec))
            {
                return;
            }
            //没有股票信息可能无法取数据 
            System.Threading.Tasks.Task.Run(() =>
            {
                var realNowTime = DateTimeService.ServerTime;
                // Example: a server time on the 10th of a month gives an end one month later and a
                // begin twelve months before that end, so the range covers eleven months back and
                // one month ahead.
                var end = realNowTime.AddMonths(1);//直接请求下一个月数据 适配跨月情况
                var begin = end.AddYears(-1);
                TradeDayAndTimeManager.GetInstance().GetTradeDayTime(sec, begin, end);
            });
        }

        public void SetColumnRow(int rowCount, int colCount)
        {
            // Callers pass counts from 1 to 4, which become the last indices stored in MutilCount
            // and passed to SetRowColVisibility. Example: 2 and 2 store 1-1.
            rowCount = rowCount - 1; colCount = colCount - 1;
            WinApi.WritePrivateProfileString("Config", "MutilCount", rowCount.ToString() + "-" + colCount.ToString(), _filePath);
            this.SetRowColVisibility(rowCount, colCount);
            SendActionAboutMultiPeriod(rowCount, colCount);
            try
            {
                // Adds a fixed relative path to the user-directory manager's upload list. A
                // failure is logged and does not undo the layout change.
                UsersDirectoryManager.instance.uploadfiles += @"index_setting\MutilPeriod.ini";
            }
            catch (Exception err)
            {
                APMLogger.AddQuoteExceptionAndLocal(err, "MultiPeriodChartGroup.SetColumnRow", "");
            }
        }

        public void ReloadPeriodCmb()
        {
            // isLoadPeriodCmb stops PeriodMenu_SelectionChanged from running while items are
            // cleared and refilled, because after clearing there is no selected item for the
            // handler to read.
            isLoadPeriodCmb = true;
            var supportSecond = security.Market.IsSupportSecondPeriod();
            //重新加载周期菜单
            LoadPeriods();
            foreach (var cmb in _periodCmbList)
            {
                if (cmb != null)
                {
                    //记录之前选中的周期
                    var selPeriod = Periods.trend;
                    // Each combo keeps its previous period unless that period is a second period
                    // the new market does not support; then it falls back to trend.
                    if (cmb.SelectedItem != null)
                    {
                        var p = (cmb.SelectedItem as ComboBoxItem).Tag as Period;
                        if (!p.IsSecond || (supportSecond && p.IsSecond))
                            selPeriod = p;
                    }
                    //清除 
                    cmb.Items.Clear();

                    //重新加载
                    InitComboBoxItem(cmb);
                    // The flag is lowered only around the reselection, so the cell's containers
                    // follow the restored period, and it is raised again before the next combo is
                    // cleared.
                    isLoadPeriodCmb = false;
                    //设置选中
                    SetComboBoxPeriod(cmb, selPeriod);
                    isLoadPeriodCmb = true;
                }
            }
            isLoadPeriodCmb = false;
        }

        /// <summary>
        /// Sets DrawlineControlVisibleChanged on every chart group created so far; cells built
        /// later are not affected by this call.
        /// </summary>
        public void SetChartGroupDrawlineVisibleChanged()
        {
            foreach (var widget in this._allWidgetList)
            {
                if (widget is IRefactoryChartGroup)
                {
                    (widget as IRefactoryChartGroup).DrawlineControlVisibleChanged = true;
                }
            }
        }

        public override bool isLogicSealMember { get; set; }
        /// <summary>
        /// No market, feed start or feed stop handling at this level.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
        /// <summary>
        /// Removes the config-save subscription made in the constructor, so the bus no longer calls
        /// back into this group.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            DistributedEventBus.Instance.Unsubscribe<LayoutWindowConfigSave>(OnWindowConfigSave);
        }
    }
}
