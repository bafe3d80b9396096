/*
 * Builds the trend and tick chart groups for this page, reads the indicator settings they start
 * with, routes hotkeys, and sets up the header, the "more options" menu and the draw-line bar.
 * InitView must run first, because it stores _pageName, which every page-scoped config lookup
 * uses, and _tickEnable, which decides whether MakeTickChartGroup builds anything. Each chart
 * group is made in a fixed order: component functions are loaded into a list, the group is
 * created, configured, laid out and given its opened indicators, and then its context menu is
 * bound and its functions registered. For UserDefine groups the indicator state comes from the
 * in-memory diy fields, while other types read it from the page's deputy config through the
 * Get*Config helpers.
 */
using Flight.API;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;

namespace Product.Base
{
    public partial class MainChartGroup : Widget, ISecuritySettable, IMainChartGroupParamter, IMainChartGroupPageInteractive, IChartGroupMouseOver, IDiyConfig, IDiyMenuItemSettable, IHotKeyboardGlobal, IChartPeriodLinkage
    {

        #region 初始化图组与菜单

        /// <summary>
        /// Runs its body only while _trendChartGroup is null, so a second call returns at once. The
        /// event handlers attached further down are therefore never subscribed twice.
        /// </summary>
        private void MakeTrendChartGroup()
        {
            if (_trendChartGroup == null)
            {
                bool isUserDefine = ChartGroupType == ChartGroupBusType.UserDefine;

                // InitFunctionByComponentType fills trendFunctionList through ref, and that same
                // list is later passed to menu binding and registration. The last flag is true for
                // every group type except UserDefine.
                IComponentAgent agent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent) as IComponentAgent;
                //读自定义指标足够，主图就不再读取
                agent.InitFunctionByComponentType(ChartFamily.Trend, TrendFuncList, ref trendFunctionList, !isUserDefine);

                IChartGroupAgent chartGroupAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup, _ownerWindow) as IChartGroupAgent;

                // The created object is kept as a Widget and cast to IRefactoryChartGroup for each
                // setting below, so it has to implement that interface as well.
                _trendChartGroup = chartGroupAgent.MakeChartGroup(ChartFamily.Trend) as Widget;

                (_trendChartGroup as IRefactoryChartGroup).IsAllowDeputyDrag = true;

                // The trend group takes this group's own CastGroup, whereas the tick group is
                // always put in WidgetGroups.InLayout.
                _trendChartGroup.CastGroup = base.CastGroup;
                (_trendChartGroup as IRefactoryChartGroup).ChartGroupType = _chartGroupType;
                (_trendChartGroup as IRefactoryChartGroup).ChartDisContext = _chartContext;
                (_trendChartGroup as IRefactoryChartGroup).OuterSetIndicatorPanelVisible(ConfigAccessor.Get<ChartShowConfig>().IsShowIndicatorPanel, true);

                // UserDefine groups take proportions and shortcut-key lists from the diy fields.
                // Other types read the "trend_deputy" proportions with isCandle false and the
                // last-visible main and vice lists for this page. Both paths use TrendIndicator as
                // the full key set.
                if (isUserDefine)
                {
                    (_trendChartGroup as IRefactoryChartGroup).ProportionRecordDic = _diyTrendIndicatorProportionConfig;
                    (_trendChartGroup as IRefactoryChartGroup).TrendMainShortCutKeyIndicatorList = _trendDiyMainIndicatorVisibleList;
                    (_trendChartGroup as IRefactoryChartGroup).TrendViceShortCutKeyIndicatorList = _trendDiyViceIndicatorVisibleList;

                    (_trendChartGroup as IRefactoryChartGroup).AllIndicatorKeys = TrendIndicator;

                }
                else
                {
                    (_trendChartGroup as IRefactoryChartGroup).ProportionRecordDic = GetIndicatorProportionConfig("trend_deputy", false);
                    (_trendChartGroup as IRefactoryChartGroup).TrendMainShortCutKeyIndicatorList = GetMainIndicatorConfig("trend_main_indicator_last_visible");
                    (_trendChartGroup as IRefactoryChartGroup).TrendViceShortCutKeyIndicatorList = GetMainIndicatorConfig("trend_vice_indicator_last_visible");
                    (_trendChartGroup as IRefactoryChartGroup).AllIndicatorKeys = TrendIndicator;

                }

                (_trendChartGroup as IRefactoryChartGroup).is_have_cross_line = true;
                (_trendChartGroup as IRefactoryChartGroup).InitializeLayout();

                (_trendChartGroup as IRefactoryChartGroup).SubPageName = _pageName;

                // Opened indicators are set after InitializeLayout. For UserDefine,
                // ComptibleTrendAverage runs on the diy key set before its ids are replaced with
                // isCandle false. Other types read "trend_index" through GetIndicatorKeys.
                if (isUserDefine)
                {
                    ComptibleTrendAverage(_diyTrendOpenedIndicatorKeys);
                    (_trendChartGroup as IRefactoryChartGroup).OpenedIndicatorKeys = IndicatorConfig.GetReplaceIndicatorSet(_diyTrendOpenedIndicatorKeys, false);
                }
                else
                {
                    (_trendChartGroup as IRefactoryChartGroup).OpenedIndicatorKeys = GetIndicatorKeys("trend_index", false);
                }

                // UserDefine loads indicators and functions per security, and WarningCenter also
                // loads indicator properties per security. Every other type leaves these flags
                // unset.
                if (_chartGroupType == ChartGroupBusType.UserDefine)
                {
                    (_trendChartGroup as IRefactoryChartGroup).IsLoadIndicatorsBySecurity = true;
                    (_trendChartGroup as IRefactoryChartGroup).IsLoadFunctionsBySecurity = true;
                }
                else if (_chartGroupType == ChartGroupBusType.WarningCenter)
                {
                    (_trendChartGroup as IRefactoryChartGroup).IsLoadIndicatorsBySecurity = true;
                    (_trendChartGroup as IRefactoryChartGroup).IsLoadFunctionsBySecurity = true;
                    (_trendChartGroup as IRefactoryChartGroup).IsLoadIndicatorPropBySecurity = true;
                }


                // The period key is passed on only when it is non-empty, and only if the group
                // implements ITrendChartGroupSettable, because the call is null-conditional.
                string trendCK = PeriodKey;

                if (!string.IsNullOrEmpty(trendCK))
                {
                    (_trendChartGroup as ITrendChartGroupSettable)?.SetPeriodKeyValue(trendCK);
                }

                // The default trend menu is swapped for the IntelliTrade list only when the
                // running product is MultWinIntelliTradeFutureForec.
                List<MenuItemType> menuItemTypes = FuturesPageHelper.TrendMenuList;
                if (ApiController.Instance.ProductType == ProductType.MultWinIntelliTradeFutureForec)
                {
                    menuItemTypes = FuturesPageHelper.IntelliTradeTrendMenuList;
                }
                // Binding receives trendFunctionList by ref, so the list that is registered next
                // is the one left after binding.
                agent.BindChartGroupContextMenu(_trendChartGroup as IRefactoryChartGroup, menuItemTypes, ref trendFunctionList);

                //绑定好函数以后再去注册
                agent.RegisterFunctionByComponentType(_trendChartGroup as IChartRegisterable, trendFunctionList);
                (_trendChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = false;
                (_trendChartGroup as IChartChangePeriodEvent).ChartChangePeriodEventHandler += MainChartGroup_ChartChangePeriodEventHandler;
                // These subscriptions sit inside the null guard, so they are added once for the
                // life of this trend group.
                _trendChartGroup.IsVisibleChanged += _trendChartGroup_IsVisibleChanged;
                _trendChartGroup.MouseLeftButtonDown += _trendChartGroup_MouseLeftButtonDown;
                (_trendChartGroup as IRefactoryChartGroup).ParentGrid = _parentGrid;
                (_trendChartGroup as ISecuritySettable).security = security;

            }
        }

        /// <summary>
        /// Does nothing unless InitView enabled ticks. Unlike the trend method it has no null
        /// guard, so each call builds a new group and replaces _tickChartGroup.
        /// </summary>
        private void MakeTickChartGroup()
        {
            if (!_tickEnable)
            {
                return;
            }
            IComponentAgent agent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent) as IComponentAgent;
            bool isUserDefine = ChartGroupType == ChartGroupBusType.UserDefine;
            // isUserDefine gives the same flag rule as the trend group, but the functions come
            // from TickFuncList under the Tick_ family.
            agent.InitFunctionByComponentType(ChartFamily.Tick_, TickFuncList, ref tickFunctionList, !isUserDefine);
            IChartGroupAgent chartGroupAgent = ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup, _ownerWindow) as IChartGroupAgent;
            _tickChartGroup = chartGroupAgent.MakeChartGroup(ChartFamily.Tick_) as Widget;
            (_tickChartGroup as IRefactoryChartGroup).ChartGroupType = _chartGroupType;
            // Unlike the trend group, the tick group does not copy this group's CastGroup.
            _tickChartGroup.CastGroup = WidgetGroups.InLayout;
            (_tickChartGroup as IRefactoryChartGroup).SubPageName = _pageName;
            (_tickChartGroup as IRefactoryChartGroup).is_have_cross_line = true;
            (_tickChartGroup as IRefactoryChartGroup).OuterSetIndicatorPanelVisible(ConfigAccessor.Get<ChartShowConfig>().IsShowIndicatorPanel, true);
            (_tickChartGroup as IRefactoryChartGroup).InitializeLayout();


            (_tickChartGroup as IRefactoryChartGroup).AllIndicatorKeys = TickIndicator;

            (_tickChartGroup as IRefactoryChartGroup).OpenedIndicatorKeys = GetIndicatorKeys("tick_index", false);
            // Only UserDefine loads tick indicators per security. Tick functions and indicator
            // properties are never loaded that way here.
            if (_chartGroupType == ChartGroupBusType.UserDefine)
            {
                (_tickChartGroup as IRefactoryChartGroup).IsLoadIndicatorsBySecurity = true;                
            }
            // The tick menu list is fixed and does not depend on the product type.
            agent.BindChartGroupContextMenu(_tickChartGroup as IRefactoryChartGroup, FuturesPageHelper.TickMenuList, ref tickFunctionList);
            agent.RegisterFunctionByComponentType(_tickChartGroup as IChartRegisterable, tickFunctionList);
            (_tickChartGroup as IRefactoryChartGroup).DrawlineControlVisibleChanged = false;
            (_tickChartGroup as IRefactoryChartGroup).ParentGrid = _parentGrid;
            // The security is given to the tick group only when it is neither null nor bad. The
            // trend group is always given the current value.
            if (!Security.IsNullOrBad(security))
            {
                (_tickChartGroup as ISecuritySettable).security = security;
            }
        }
        #endregion




        #region other


        #region instrument 指标   

        /// <summary>
        /// Reads the deputy proportion map for this page from whichever config instance
        /// GetChartDeputyConfigInstance picks. isCandle defaults to true, and the trend group
        /// passes false.
        /// </summary>
        public Dictionary<string, double> GetIndicatorProportionConfig(string configname, bool isCandle = true)
        {
            return GetChartDeputyConfigInstance().GetDeputyProportionConfig(_pageName, configname, isCandle);
        }

        /// <summary>
        /// Same lookup as GetMainIndicatorConfigDic, but returns the stored main-indicator order as
        /// a list.
        /// </summary>
        public List<string> GetMainIndicatorConfig(string configName)
        {
            return GetChartDeputyConfigInstance().GetCandleMainIndicatorOrderConfig(_pageName, configName);
        }

        public Dictionary<string, string> GetMainIndicatorConfigDic(string configName)
        {
            return GetChartDeputyConfigInstance().GetCandleMainIndicatorOrderConfigDic(_pageName, configName);
        }

        /// <summary>
        /// Picks the small-chart deputy config when IsSmallChartDeputy is set and the normal one
        /// otherwise. The proportion and main-indicator helpers above all go through here.
        /// </summary>
        public ChartDeputyConfig GetChartDeputyConfigInstance()
        {
            if (IsSmallChartDeputy)
            {
                return _ownerWindow.SmallChartDeputyConfigInstance;
            }
            else
            {
                return _ownerWindow.ChartDeputyConfigInstance;
            }
        }

        /// <summary>
        /// Reads the comma-separated list stored under configKey for this page from the owner
        /// window's ChartDeputyConfigInstance. Empty entries are dropped and the set removes
        /// duplicates, so "A,,B,A" gives {A, B} before the ids are replaced. An empty string gives
        /// an empty set.
        /// </summary>
        public HashSet<string> GetIndicatorKeys(string configKey, bool isCandle = true)
        {
            string config = _ownerWindow.ChartDeputyConfigInstance.GetDeputyConfig(_pageName, configKey);
            HashSet<string> indicatorKeys = new HashSet<string>();
            foreach (string oneConfig in config.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                indicatorKeys.Add(oneConfig);
            }

            indicatorKeys = IndicatorConfig.GetReplaceIndicatorSet(indicatorKeys, isCandle);
            return indicatorKeys;
        }

        /// <summary>
        /// Parses a stored value handed in by the caller, rather than looking one up by page and
        /// key name.
        /// </summary>
        public Dictionary<string, double> GetDiyIndicatorProportionConfig(string configValue, bool isCandle = true)
        {
            return GetChartDeputyConfigInstance().GetDicConfig(configValue, isCandle);
        }

        /// <summary>
        /// Parses the string in the same way as GetIndicatorKeys, but takes it directly from the
        /// caller. Here isCandle defaults to false, while GetIndicatorKeys defaults to true.
        /// </summary>
        public HashSet<string> GetDiyIndicatorKeys(string configValue, bool isCandle = false)
        {
            HashSet<string> indicatorKeys = new HashSet<string>();
            foreach (string oneConfig in configValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                indicatorKeys.Add(oneConfig);
            }

            indicatorKeys = IndicatorConfig.GetReplaceIndicatorSet(indicatorKeys, isCandle);
            return indicatorKeys;
        }

        /// <summary>
        /// Turns a stored "key[:value]" list into an order map keyed by replaced indicator ids. The
        /// ids are always looked up with the candle flag set to true.
        /// </summary>
        private Dictionary<string, string> GetDiyIndicatorOrderDic(string config)
        {
            var dic = new Dictionary<string, string>();

            foreach (string oneConfig in config.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValueStrings = oneConfig.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                // Each comma-separated entry is read as "key" or "key:value". A bare key gets the
                // value "1", so "A:0,B" gives A to "0" and B to "1" after the ids are replaced.
                // Entries with more than one colon are dropped. When the same raw key appears
                // twice or two keys map to the same id, only the first entry is kept.
                if (keyValueStrings.Length >= 1 && keyValueStrings.Length <= 2 && !dic.ContainsKey(IndicatorConfig.GetReplaceIndicatorId(keyValueStrings[0], true)))
                {
                    if (keyValueStrings.Length == 1)
                        dic.Add(IndicatorConfig.GetReplaceIndicatorId(keyValueStrings[0], true), "1");
                    else
                        dic.Add(IndicatorConfig.GetReplaceIndicatorId(keyValueStrings[0], true), keyValueStrings[1]);
                }
            }

            return dic;
        }

        /// <summary>
        /// 发布前新增:用于旧版本配置兼容，发布2025.3.28迭代后的保存配置
        /// </summary>
        /// <param name="keyValueDic"></param>
        /// <returns></returns>
        private Dictionary<string, string> TransOldIndicatorNameConfigToIndicatorIdConfig(Dictionary<string, string> keyValueDic)
        {
            // Rewrites the keys of the given dictionary in place and returns that same instance.
            // The local indicator list is fetched once before the loop.
            var indicatorModels =  IndicatorConfig.GetAllLocalIndicator();
            // The loop runs over a snapshot of the keys because entries are removed and added
            // inside it. Keys added during the loop are not visited again.
            foreach (string eachKey in keyValueDic.Keys.ToList())
            {
                //因为指标名称·MA 和型号名称不一样导致错误替换的情况
                if (IndicatorConfig.Instance.ForceReplaceNameIndicatorDic.TryGetValue(eachKey, out var newKey))
                {
                    var value = keyValueDic[eachKey];
                    keyValueDic.Remove(eachKey);
                    // Assigning through the indexer overwrites any entry that already has the new
                    // key. A collision keeps the later value and does not throw.
                    keyValueDic[newKey] = value;
                }//指标名称、指标类型名称与指标ID不一致的指标
                else if (IndicatorConfig.Instance.IndicatorKeyToPackName.TryGetValue(eachKey, out string packNameKey)
                    && IndicatorConfig.Instance.IndicatorKeyToIdDic.TryGetValue(packNameKey, out var indicatorIdPair))
                {
                    var value = keyValueDic[eachKey];
                    keyValueDic.Remove(eachKey);
                    keyValueDic[indicatorIdPair.Item2] = value;
                }
                //指标类型名称与指标ID相同的指标
                else
                {

                    // Equals makes the name match exact and case-sensitive, and Find returns the
                    // first model that matches.
                    var indicatorModel = indicatorModels.Find(p => p.Name.Equals(eachKey));
                    if (indicatorModel != null)
                    {
                        var value = keyValueDic[eachKey];
                        keyValueDic.Remove(eachKey);
                        keyValueDic[indicatorModel.IndicatorId] = value;
                    }
                }
            }

            return keyValueDic;
        }

        #endregion instrument 指标

        #endregion

        /// <summary>
        /// Does nothing while focus is in a TextBox or RichTextBox, so keys typed into a text field
        /// are not taken as chart hotkeys.
        /// </summary>
        public void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
        {
            if (Keyboard.FocusedElement is TextBox || Keyboard.FocusedElement is RichTextBox)
            {
                return;
            }

            switch (hotkeyEnum)
            {
                case HotkeyEnum.FullScreenDisplay:
                    FullScreenDisplayHotKey(obj, e);
                    break;
                case HotkeyEnum.GroupReturnBackList:
                    GroupReturnBackListHotKey(obj, e);
                    break;
                case HotkeyEnum.PkPositionVisible:
                    PkPositionVisibleHotKey(obj, e);
                    break;
                case HotkeyEnum.TradeDrawLine:
                    TradeDrawLineHotKey(obj, e);
                    break;
                case HotkeyEnum.DrawLineWarning:
                    DrawLineWarningHotKey(obj, e);
                    break;
                case HotkeyEnum.OpenDrawLineTool:
                    OpenDrawLineToolHotKey(obj, e);
                    break;
                case HotkeyEnum.SecuritiesOfSuperposition:
                    SecuritiesOfSuperpositionHotKey(obj, e);
                    break;
                case HotkeyEnum.SwitchKLineMainTarget:
                    SwitchKLineMainTargetHotKey(obj, e);
                    break;
                case HotkeyEnum.ReverseSwitchKLineMainTarget:
                    ReverseSwitchKLineMainTargetHotKey(obj, e);
                    break;
                case HotkeyEnum.SwitchKLineAssistantTarget:
                    SwitchKLineAssistantTargetHotKey(obj, e);
                    break;
                case HotkeyEnum.ReverseSwitchKLineAssistantTarget:
                    ReverseSwitchKLineAssistantTargetHotKey(obj, e);
                    break;
                case HotkeyEnum.HideMainTarget:
                    HideMainTargetHotKey(obj, e);
                    break;
                case HotkeyEnum.HideAssistantTarget:
                    HideAssistantTargetHotKey(obj, e);
                    break;
                case HotkeyEnum.ChangeMAShow:
                    ChangeMAShowHotKey(obj, e);
                    break;
                case HotkeyEnum.DeleteFavouritePage:
                    DeleteFavouritePageHotKey(obj, e);
                    break;
                case HotkeyEnum.InsertFavouritePage:
                    InsertFavouritePageHotKey(obj, e);
                    break;
                // Both adjustment directions share one handler, which receives hotkeyEnum to tell
                // them apart.
                case HotkeyEnum.FrountFuQuan:
                case HotkeyEnum.BackFuQuan:
                    FuquanHotKey(e, hotkeyEnum);
                    break;
                case HotkeyEnum.ScreenShotShare:
                    // Screenshot sharing marks the key as handled and returns before SendAction,
                    // so it is never broadcast.
                    StartScreenShotShare();
                    e.Handled = true;
                    return;
                default:
                    // Hotkeys not listed above return here, which skips both handling and
                    // SendAction.
                    return;
            }

            // Reached only by the listed cases whose handlers run. Each of them is broadcast after
            // it is handled locally.
            HotKeyManager.SendAction(hotkeyEnum);
        }

        /// <summary>
        /// Must run before MakeTrendChartGroup and MakeTickChartGroup, since it sets the page name
        /// used by their config lookups and the tick flag.
        /// </summary>
        public void InitView(string pageName, bool tickEnable = false)
        {
            _pageName = pageName;
            _tickEnable = tickEnable;
            _midPanel.SizeChanged += OnPeriodSizeChanged;
            // The three parts are docked to the top in this order, so the tab bar sits above the
            // draw-line bar and the draw-line bar sits above ControlGrid.
            DockPanelExtension.AddChild(_chartMainPanel, _chartTabBar, Dock.Top);
            DockPanelExtension.AddChild(_chartMainPanel, _drawlineControlBorder, Dock.Top);
            DockPanelExtension.AddChild(_chartMainPanel, ControlGrid, Dock.Top);
            InitChartTabBar();
            InitMoreOptionContextMenu();
            IsVisibleChanged += HandleIsVisibleChanged;
            // The panel is set as Child only after its parts, the menu and the visibility handler
            // are in place.
            Child = _chartMainPanel;
        }

        /// <summary>
        /// Both styles come from application resources by key. The two selectable items react on
        /// PreviewMouseDown, and the two BS items get no handler here.
        /// </summary>
        private void InitMoreOptionContextMenu()
        {
            Style contextMenuStyle = Application.Current.Resources["MultipleSelectContextMenu"] as Style;
            _moreOptionContextMenu.Style = contextMenuStyle;
            Style menuItemStyle = Application.Current.Resources["MultipleSelectMenuItem"] as Style;

            _indicatorSelectMenuItem.Style = menuItemStyle;
            _indicatorSelectMenuItem.PreviewMouseDown += IndicatorSelectMenuItem_Checked;
            _moreOptionContextMenu.Items.Add(_indicatorSelectMenuItem);

            _crossFloatMenuItem.Style = menuItemStyle;
            _crossFloatMenuItem.PreviewMouseDown += CrossFloatMenuItem_Checked;
            _moreOptionContextMenu.Items.Add(_crossFloatMenuItem);

            _trendBSMenuItem.Style = menuItemStyle;
            _candleBSMenuItem.Style = menuItemStyle;
            _moreOptionContextMenu.Items.Add(_trendBSMenuItem);
            _moreOptionContextMenu.Items.Add(_candleBSMenuItem);

            _moreOptionContextMenu.IsVisibleChanged += _moreOptionContextMenu_IsVisibleChanged;
            _moreOptionIcon.ContextMenu = _moreOptionContextMenu;
        }

        /// <summary>
        /// Runs only when the menu opens, and closing it changes nothing. The BS items get the
        /// current security and period, and the check marks are reread from ChartShowConfig so they
        /// show settings changed elsewhere.
        /// </summary>
        private void _moreOptionContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                (_trendBSMenuItem as IMenuItem).OnNotifyContextMenuOpening(security, _currentPeriod);
                (_candleBSMenuItem as IMenuItem).OnNotifyContextMenuOpening(security, _currentPeriod);
                _indicatorSelectMenuItem.IsChecked = ConfigAccessor.Get<ChartShowConfig>().IsShowIndicatorPanel;
                _crossFloatMenuItem.IsChecked = ConfigAccessor.Get<ChartShowConfig>().CrossFloat.CrossFloatStatus;
            }
        }

        private void CrossFloatMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            // Flips the stored flag by reading it and writing its negation. The item's IsChecked
            // is not set here but is reread the next time the menu opens.
            ConfigAccessor.SetProperty<ChartShowConfig, bool>(s => s.CrossFloat.CrossFloatStatus, !ConfigAccessor.Get<ChartShowConfig>().CrossFloat.CrossFloatStatus);
        }

        private void IndicatorSelectMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            ConfigAccessor.SetProperty<ChartShowConfig, bool>(s => s.IsShowIndicatorPanel, !ConfigAccessor.Get<ChartShowConfig>().IsShowIndicatorPanel);
        }

        /// <summary>
        /// Builds the draw-line bar once and returns true if it exists or was just made. If the
        /// module host returns no control, the border is collapsed to zero height, false is
        /// returned and the inited flag stays false, so a later call tries again.
        /// </summary>
        private bool InitDrawlinePanel()
        {
            if (!_drawlineControlInited)
            {
                DockPanel drawlinePanel = new DockPanel
                {
                    LastChildFill = false,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 1)
                };

                _drawlineControl = ModuleHost.CreateObject(WidgetKeys.DrawlineControl) as UIElement;
                if (_drawlineControl == null)
                {
                    _drawlineControlBorder.Height = 0;
                    _drawlineControlBorder.Visibility = Visibility.Collapsed;
                    return false;
                }

                _drawlineControlInited = true;
                DockPanelExtension.AddChild(drawlinePanel, _drawlineControl, Dock.Left);
                _drawlineControlBorder.Child = drawlinePanel;

                if (_drawlineControl is IDrawLineControl drawLineControl)
                {
                    // Only UserDefine and MainChart set an owner type here. Any other group type
                    // leaves the control's own default in place.
                    if (ChartGroupType == ChartGroupBusType.UserDefine)
                    {
                        drawLineControl.SetDrawLineControlOwnerType(DrawLineControlOwnerType.UserDefine);
                    }
                    else if (ChartGroupType == ChartGroupBusType.MainChart)
                    {
                        drawLineControl.SetDrawLineControlOwnerType(DrawLineControlOwnerType.MainChart);
                    }
                }

                // Runs once, right after the bar is first built.
                SetSecurityShareable();
            }

            return true;
        }
    }
}
