/*
 * Connects the main chart widget to its trend, candle and tick child chart groups and to a
 * multi-period page. Calls coming through its interfaces pass settings, hotkeys and period changes
 * to whichever of these exists or is visible. It turns page state into an underscore-separated
 * string and reads it back. A saved multi-trend count is held in _pendingDiyTrendCount when
 * SetConfig runs before DiyContainer is assigned, and the DiyContainer setter applies it later.
 * The _isChangingPeriod flag stops period switches from re-entering one another. Dispose removes
 * the command and event handlers and disposes the child groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Flight.API;
using Flight.Base;
using Privotec.BusinessModule;
using Privotec.CompositeControl;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Product.Base
{
    public partial class MainChartGroup : Widget, ISecuritySettable, IMainChartGroupParamter, IMainChartGroupPageInteractive, IChartGroupMouseOver, IDiyConfig, IDiyMenuItemSettable, IHotKeyboardGlobal, IChartPeriodLinkage
    {
        #region cast
        #region MainChartGroup指标分类

        /// <summary>
        /// 也是分时， 带成交量的分时 走一个属性
        /// </summary>
        public HashSet<string> TrendIndicator { get; set; } = new HashSet<string>(QuotationConstants.TrendIndicatorKeys);

        /// <summary>
        /// The HashSet constructor copies the constant keys into a new set, so adding to or
        /// removing from this set leaves QuotationConstants.TickIndicatorKeys unchanged.
        /// </summary>
        public HashSet<string> TickIndicator { get; set; } = new HashSet<string>(QuotationConstants.TickIndicatorKeys);

        /// <summary>
        /// 也是分时， 带成交量的分时 走一个属性
        /// </summary>
        public List<ComponentType> TrendFuncList { get; set; } = new List<ComponentType>()
        {
        };

        /// <summary>
        /// Starts empty, like TrendFuncList and TickFuncList; entries can only come from
        /// assignments or additions made elsewhere.
        /// </summary>
        public List<ComponentType> CandleFuncList { get; set; } = new List<ComponentType>()
        {
        };

        public List<ComponentType> TickFuncList { get; set; } = new List<ComponentType>()
        {
        };
        #endregion

        #region IchartgroupSettable
        /// <summary>
        /// WPF IsVisible is false while any ancestor is hidden. A trend group that exists but sits
        /// in a collapsed parent therefore reads as not visible.
        /// </summary>
        public bool IsTrendVisible => _trendChartGroup != null && _trendChartGroup.IsVisible;
        #endregion
        /// <summary>
        /// Keeps the grid in _parentGrid and passes it to each child group that exists now. Each
        /// child is cast to IRefactoryChartGroup, and the result is used without a null check, so
        /// every child assigned here must implement that interface.
        /// </summary>
        public void SetFloatwindowDockgrid(Grid grid)
        {
            _parentGrid = grid;

            if (_trendChartGroup != null)
            {
                IRefactoryChartGroup refactoryChart = this._trendChartGroup as IRefactoryChartGroup;
                refactoryChart.ParentGrid = grid;
            }

            if (_candleChartGroup != null)
            {
                IRefactoryChartGroup refactoryChart = this._candleChartGroup as IRefactoryChartGroup;
                refactoryChart.ParentGrid = grid;
            }

            if (_tickChartGroup != null)
            {
                IRefactoryChartGroup refactoryChart = this._tickChartGroup as IRefactoryChartGroup;
                refactoryChart.ParentGrid = grid;
            }
        }

        #region IchartgroupSettable
        /// <summary>
        /// Contains stops the same function from being added or registered twice. A new function is
        /// registered with the candle group only if that group exists and implements
        /// IRefactoryChartGroup; otherwise it stays only in candleFunctionList.
        /// </summary>
        public void AddCandleFunction(IChartFunction chartFunction)
        {
            if (!candleFunctionList.Contains(chartFunction))
            {
                candleFunctionList.Add(chartFunction);
                // 后开功能的chartfunction，个性化页面中的成交均价等均通过这个方法而不已通过注册的方法来调用，该方法重构命名为：注册方法
                (_candleChartGroup as IRefactoryChartGroup)?.RegisterFunction(chartFunction);
            }
        }

        /// <summary>
        /// Does nothing when there is no candle group. When one exists, it must implement
        /// ICandleChartGroupSettable, because the cast result is used directly.
        /// </summary>
        public void SetZoomIndexMemoryType(ZoomIndexMemoryTypes memoryType)
        {
            if (_candleChartGroup != null)
            {
                (_candleChartGroup as ICandleChartGroupSettable).ZoomIndexMemoryType = memoryType;
            }
        }
        #endregion

        #region ITrendMainChartGroup
        /// <summary>
        /// TrendMainChartGroup切换周期时设置周期记忆的key
        /// </summary>
        /// <param name="key"></param>
        public void SetPeriodKeyNow(string key)
        {
            // Stores the key first, then sends the PeriodKey property, not the raw argument, to
            // the trend group. The ?. skips the call when there is no trend group or it does not
            // implement ITrendChartGroupSettable.
            _periodKey = key;
            (_trendChartGroup as ITrendChartGroupSettable)?.SetPeriodKeyValue(this.PeriodKey);
        }

        /// <summary>
        /// TrendMainChartGroup清除周期记忆的key
        /// </summary>
        public void ClearPeriodKeyNow()
        {
            // Resets the key to empty and sends the result to the trend group the same way
            // SetPeriodKeyNow does.
            _periodKey = string.Empty;
            (_trendChartGroup as ITrendChartGroupSettable)?.SetPeriodKeyValue(this.PeriodKey);
        }
        #endregion

        #region ICandlechartgroupSettable 
        /// <summary>
        /// Only sets the flag; the candle code that reads _blockCandleDefault decides what it
        /// blocks.
        /// </summary>
        public void BlockCandleDefault()
        {
            _blockCandleDefault = true;
        }

        public void AllowCandleDefault()
        {
            _blockCandleDefault = false;

        }
        #endregion

        /// <summary>
        /// Has the same signature as the candle group's GetDiyInfoAction, which Dispose
        /// unsubscribes from, so the candle group can ask for the container on demand.
        /// </summary>
        public IDiyContainerGettable GetDiyContainer()
        {
            return DiyContainer;
        }

        /// <summary>
        /// DiyContainer - 延迟加载设置后的处理
        /// 当 DiyContainer 实际设置时，尝试应用暂存的多周期个数
        /// </summary>
        public IDiyContainerGettable DiyContainer
        {
            get
            {
                return this._diyContainer;
            }
            set
            {
                // The value is stored before the pending count is checked. If PeriodKey is empty,
                // the count stays pending, and a later assignment with a non-empty key can still
                // apply it.
                this._diyContainer = value;

                // 如果在 DiyContainer 设置前已有暂存的多周期个数值，则在此时应用
                if (this._pendingDiyTrendCount.HasValue)
                {
                    var periodKey = this.PeriodKey;
                    if (!string.IsNullOrEmpty(periodKey))
                    {
                        TrendConfigManager.GetInstance().SetMultipleTrendCount(
                            this._pendingDiyTrendCount.Value,
                            this.ChartGroupType,
                            this._ownerWindow.ID,
                            periodKey);
                        // Cleared only after a successful apply, so each saved count reaches
                        // TrendConfigManager at most once.
                        this._pendingDiyTrendCount = null;
                    }
                }
            }
        }

        #region IIChartPeriodLinkage
        /// <summary>
        /// 提前设置周期联动 
        /// </summary>
        public void SetPeriodLink(ChartLinkageRangeParam sourceRange, Period period)
        {
            // Because && binds tighter than ||, this tests three "exists and visible" pairs. A
            // request for the period already shown is ignored only when some child is visible; if
            // none is visible, the switch runs even for the same period.
            if (_trendChartGroup != null && _trendChartGroup.Visibility == Visibility.Visible || _candleChartGroup != null && _candleChartGroup.Visibility == Visibility.Visible || _tickChartGroup != null && _tickChartGroup.Visibility == Visibility.Visible)
            {
                //natural_periods属于一个枚举 但是为了方便存 种子配置表存的字符串
                if (_currentPeriod == period) return;
            }
            //多显屏，为什么会递归，热启动应该是这个周期联动导致的
            if (_isChangingPeriod) return;
            // _isSetPeriodLink marks this switch as coming from a linked chart. _isChangingPeriod
            // makes any nested SetPeriodLink or ChangePeriodAndButton call made during the switch
            // return early. Both flags are reset at the end.
            this._isSetPeriodLink = true;
            this._isChangingPeriod = true;
            //周期联动过来的周期只会是period类型
            if (period == Periods.trend)//分时按照名称来判断
            {
                SetSelItemByCommand(QuotationBarCommand.trend);//分时和多日是command字段处理
            }
            else
            {
                // Non-trend periods are matched by their name translated into the current
                // language. If is_contans_period does not recognise the text, nothing changes and
                // the flags are simply reset.
                var tagText = period.name;
                tagText = Languages.GetCurrentLanguageText(tagText);
                if (CommonHelpers.is_contans_period(tagText))
                {
                    ChangePeriodTagByName(tagText);
                }
            }
            this._isChangingPeriod = false;
            this._isSetPeriodLink = false;
        }

        /// <summary>
        /// Identifies this chart to the linkage system by chart group type, owner window ID and
        /// widget key. The three DIY fields are filled only when the chart sits in a DIY container;
        /// otherwise they keep the defaults of ChartLinkageRangeParam.
        /// </summary>
        public ChartLinkageRangeParam GetLinkageRangeParam()
        {
            ChartLinkageRangeParam setLinkParam =new ChartLinkageRangeParam();
            setLinkParam.ChartGroupType = this._chartGroupType;
            setLinkParam.MultiScreenWindowID = this._ownerWindow.ID;
            setLinkParam.WidgetKey = WidgetKeys.MainChartGroup;
            if (this.DiyContainer != null)
            {
                setLinkParam.DiyGroupName = this.DiyContainer.Group;
                setLinkParam.DiyContainerHashCode = this.DiyContainer.DiyContainerHashCode;
                setLinkParam.DiyPageHashCode = this.DiyContainer.DiyPageHashCode;
            }

            return setLinkParam;
        }

        #endregion IIChartPeriodLinkage
        #region 销毁组件 - 解绑CastGroup

        /// <summary>
        /// 关闭组件
        /// </summary>
        #region MyRegion
        public override void Dispose()
        {
            // Runs base disposal first, then removes every handler this widget had on owner-window
            // command bindings, console events and TrendConfigManager, so a disposed instance
            // stops getting callbacks. The small-chart handler is removed only when the owner
            // window and its config exist.
            base.Dispose();
            ConsoleCommands.quotation_active_sub_page_tabitem.GetCommandBinding(_ownerWindow).Executed -= this.Command_binding_Executed;
            ConsoleCommands.F10_url_change_cast.GetCommandBinding(_ownerWindow).Executed -= this.OnF10UrlChange;
            ConsoleCommands.SetChartGroupFocus.GetCommandBinding(_ownerWindow).Executed -= this.SetChartFocusExcuted;
            AppService.GetService<IConsoleEventService>().ApplyPeriod -= this.ConsoleEvents_ApplyPeriod;
            AppService.GetService<IConsoleEventService>().ChangeHotKeyExplain -= UpdateToolTipWhenChange;
            AppService.GetService<IConsoleEventService>().NotifyTradeLine -= ConsoleEvents_NotifyTradeLine;
            AppService.GetService<IConsoleEventService>().OpenCommunityTabEvent -= ConsoleEvents_OpenCommunityTabEvent;
            TrendConfigManager.GetInstance().MultiTrendCountChanged -= OnMultiTrendCountChanged;
            TrendConfigManager.GetInstance().AvailableTrendCountChanged -= OnAvailableTrendCountChanged;
            var smallChartConfig = _ownerWindow?.RightSmallChartConfig;
            if (smallChartConfig != null)
            {
                smallChartConfig.SmallChartMultiTrendCountChanged -= OnMultiTrendCountChanged;
            }
            if (_trendChartGroup != null)
            {
                _trendChartGroup.Dispose();
            }

            if (_candleChartGroup != null)
            {
                _candleChartGroup.Dispose();
                (_candleChartGroup as ICandleChartGroupSettable).GetDiyInfoAction -= GetDiyContainer;
            }

            if (_tickChartGroup != null)
            {
                _tickChartGroup.Dispose();
            }
            LinkageManager.GetInstance().RemovePeriodLinkChart(this);
        }

        public override bool isLogicSealMember { get; set; }
        #endregion
        #endregion 销毁组件 - 解绑CastGroup
        /// <summary>
        /// Left empty, so market changes are not handled here.
        /// </summary>
        public override void MarketChanged(string market)
        {

        }

        /// <summary>
        /// Empty, like StopDataFeed: this container starts and stops no data feed itself.
        /// </summary>
        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }

        #endregion cast

        #region 接口方法
        /// <summary>
        /// Asks ControlGrid, the grid holding the child charts, not the widget itself.
        /// </summary>
        public bool IsChartGroupMouseOver()
        {
            return ControlGrid.IsMouseOver;
        }

        /// <summary>
        /// First copies the current indicator state from the trend and candle groups into fields,
        /// then joins 14 values with underscores. Index 0 is the period Id, 1 the period name, 2–5
        /// the indicator names and sizes, 6 the draw-line flag, 7–10 the shortcut lists, 11 the
        /// order, 12 the zoom and 13 the trend count. A period with Id() 3 and name "day" gives a
        /// string starting "3_day_". No value may contain an underscore, or SetConfig will read
        /// every later field at the wrong index.
        /// </summary>
        public string GetConfig()
        {
            Period currentPeriod = _currentPeriod;
            string currentPeriodStr = currentPeriod.Id().ToString() + "_" + currentPeriod.name;
            if (_trendChartGroup != null)
            {
                //分时指标
                _trendOpenedIndicatorName = (_trendChartGroup as IIndictorKeysSettable).SelectIndicatorName;
                _trendSelectIndicatorSize = (_trendChartGroup as IIndictorKeysSettable).SelectIndicatorSize;
                _trendMainVisibleIndicator = (_trendChartGroup as IChartGroupForMultiChart).TrendMainShortCutKeyIndicators;
                _trendViceVisibleIndicator = (_trendChartGroup as IChartGroupForMultiChart).TrendViceShortCutKeyIndicators;

                // If there is no trend group, the trend-average state is not saved here, and the
                // fields keep whatever they last held.
                string diyPage = _ownerWindow?.TrendAverageComptibleInstance.DiyPage;

                _ownerWindow?.TrendAverageComptibleInstance.SaveConfig(diyPage);//该方法必须在挂载之后调用
            }
            if (_candleChartGroup != null)
            {
                //k线指标
                _candleSelectIndicatorName = (_candleChartGroup as IIndictorKeysSettable).SelectIndicatorName;
                _candleOpenedIndicatorSize = (_candleChartGroup as IIndictorKeysSettable).SelectIndicatorSize;
                _candleMainVisibleIndicator = (_candleChartGroup as IChartGroupForMultiChart).CandleMainShortCutKeyIndicators;
                _candleViceVisibleIndicator = (_candleChartGroup as IChartGroupForMultiChart).CandleViceShortCutKeyIndicators;
                _mainIndicatorOrder = (_candleChartGroup as IChartGroupForMultiChart).MainIndicatorOrder;
                _zoomIndex = (_candleChartGroup as ICandleChartGroupSettable).ZoomIndex.ToString();
            }
            //配置获取该界面的多分时窗口值 
            string diyMutipleTrendCount = "1";
            string periodKey = this.PeriodKey;
            if (!string.IsNullOrEmpty(periodKey) && _ownerWindow != null)
            {
                diyMutipleTrendCount = TrendConfigManager.GetInstance().GetMultipleTrendCount(true, this.ChartGroupType, 1, _ownerWindow.ID, periodKey).ToString();
            }
            string diyConfig = $"{currentPeriodStr}_{_trendOpenedIndicatorName}_" + $"{_trendSelectIndicatorSize}_{_candleSelectIndicatorName}_" + $"{_candleOpenedIndicatorSize}_{ _diyPageDrawlineBorderVisible.ToString()}_" + $"{_candleMainVisibleIndicator}_{_candleViceVisibleIndicator}_" + $"{_trendMainVisibleIndicator}_{_trendViceVisibleIndicator}_" + $"{_mainIndicatorOrder}_{_zoomIndex}_{diyMutipleTrendCount}";
            return diyConfig;
        }

        /// <summary>
        /// Reads the string that GetConfig writes. Indexes 0–5 are required. Later fields are read
        /// only if the string is long enough, so older, shorter strings still load. Any exception,
        /// such as fewer than six parts or a non-numeric Id, is logged, and fields assigned before
        /// the failure keep their new values.
        /// </summary>
        public void SetConfig(string config)
        {
            try
            {
                string[] all = config.Split('_');
                int currentPeriodId = int.Parse(all[0]);
                // Goes into _diyPeriod rather than _currentPeriod, so loading a config does not
                // itself switch the period shown.
                _diyPeriod = new Period(currentPeriodId, all[1]);
                _trendOpenedIndicatorName = all[2];
                _trendSelectIndicatorSize = all[3];
                _candleSelectIndicatorName = all[4];
                _candleOpenedIndicatorSize = all[5];
                _candleMainVisibleIndicator = all.Length > 7 ? all[7] : null;
                _candleViceVisibleIndicator = all.Length > 8 ? all[8] : null;
                _trendMainVisibleIndicator = all.Length > 9 ? all[9] : null;
                _trendViceVisibleIndicator = all.Length > 10 ? all[10] : null;
                _mainIndicatorOrder = all.Length > 11 ? all[11] : null;
                _zoomIndex = all.Length > 12 ? all[12] : null;

                if (!string.IsNullOrEmpty(_trendOpenedIndicatorName))
                {
                    // The second argument is false for trend keys and true for candle keys. Each
                    // matching pair below follows the same rule.
                    _diyTrendOpenedIndicatorKeys = this.GetDiyIndicatorKeys(_trendOpenedIndicatorName, false);
                }
                if (!string.IsNullOrEmpty(_trendSelectIndicatorSize))
                {
                    _diyTrendIndicatorProportionConfig = this.GetDiyIndicatorProportionConfig(_trendSelectIndicatorSize, false);
                }

                if (!string.IsNullOrEmpty(_candleOpenedIndicatorSize))
                {
                    _diyCondleIndicatorProportionConfig = this.GetDiyIndicatorProportionConfig(_candleOpenedIndicatorSize, true);
                }
                if (!string.IsNullOrEmpty(_candleSelectIndicatorName))
                {
                    var orderDic = this.GetDiyIndicatorOrderDic(_candleSelectIndicatorName);
                    // Only the keys of the parsed order dictionary are kept; the order values are
                    // not used for this set.
                    _diyCondleShowIndicatorKeys = new HashSet<string>(orderDic.Keys);
                }
                //配置兼容，新功能随缘存储，如果值为空，表示旧布局，采用公式管理权限显示
                if (all.Length >= 7)
                {
                    //自定义画线功能权限是否显示
                    if (!String.IsNullOrEmpty(all[6]) && all[6].ToLower() == "true")
                    {
                        _diyPageDrawlineBorderVisible = true;
                        // The comparison is case-insensitive, so "True" and "TRUE" count. An empty
                        // string or any other text turns the flag off.
                        CbasControl.SendActionInPage((int)QuotationPageClick.QuotationS, CbasBurying.besh, "画线", "展示");//用户手动开通投顾权限时不重复埋点
                    }
                    else
                    {
                        _diyPageDrawlineBorderVisible = false;
                    }
                }

                // With at least 11 parts, indexes 8 and 10 exist, so each vice string is non-null
                // when its main string is non-empty.
                if (all.Length >= 11)
                {
                    //相应快捷键指标显隐
                    if (!String.IsNullOrEmpty(_candleMainVisibleIndicator))
                    {
                        _candleDiyMainIndicatorVisibleList = this.GetDiyIndicatorKeys(_candleMainVisibleIndicator, true).ToList();
                        _candleDiyViceIndicatorVisibleList = this.GetDiyIndicatorKeys(_candleViceVisibleIndicator, true).ToList();
                    }

                    if (!String.IsNullOrEmpty(_trendMainVisibleIndicator))
                    {
                        _trendDiyMainIndicatorVisibleList = this.GetDiyIndicatorKeys(_trendMainVisibleIndicator, false).ToList();
                        _trendDiyViceIndicatorVisibleList = this.GetDiyIndicatorKeys(_trendViceVisibleIndicator, false).ToList();
                    }
                }

                if (all.Length >= 12)
                {
                    if (!string.IsNullOrEmpty(_mainIndicatorOrder))
                    {
                        _diyMainIndicatorOrderConfig = this.GetDiyIndicatorOrderDic(_mainIndicatorOrder);
                    }
                }

                if (all.Length >= 13)
                {
                    if (!string.IsNullOrEmpty(_zoomIndex))
                    {
                        // Convert.ToInt32 throws on non-numeric text. The outer catch then also
                        // skips the trend count at index 13.
                        _diyZoomIndex = Convert.ToInt32(_zoomIndex);
                    }
                }
                // TryParse makes a malformed count be skipped silently instead of failing the
                // load. For example, a trailing "_2" stores 2.0 as pending until the DiyContainer
                // setter can apply it.
                if (all.Length >= 14
                    && !string.IsNullOrEmpty(all[13])
                    && double.TryParse(all[13], out double savedTrendCount))
                {
                    // 暂存，等 DiyContainer 设置后再应用
                    _pendingDiyTrendCount = savedTrendCount;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"自定义SetConfig出错:{ex}");
            }
        }

        //均价功能兼容
        private void ComptibleTrendAverage(HashSet<string> trendOpenedIndicator)
        {
            // When there is no owner window, content is null and is treated as "no saved
            // trend-average config".
            string diyPage = _ownerWindow?.TrendAverageComptibleInstance.DiyPage;
            string content = _ownerWindow?.TrendAverageComptibleInstance.GetConfig(diyPage);
            // Adds the trend-average indicator only when this page has no saved trend-average
            // content and the global ChartShowConfig has time-average turned on.
            if (string.IsNullOrEmpty(content) && AppService.ConfigAccessor.Get<ChartShowConfig>().TimeAverageStatus)
            {
                if (!trendOpenedIndicator.Contains(IndicatorIds.TrendAverageIndicatorId))
                    trendOpenedIndicator.Add(IndicatorIds.TrendAverageIndicatorId);
            }
        }

        #endregion 接口方法

        #region IDiyMenuItemSettable
        /// <summary>
        /// The list is rebuilt on every read, so callers always see the current product-type rule.
        /// Assigning the property throws.
        /// </summary>
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                InitMenuItems();
                return _menuItems;
            }
            set
            {
                throw new NotImplementedException("不允许set MenuItems");
            }
        }
        private void InitMenuItems()
        {
            // Cleared first, so repeated reads do not pile up duplicate items. For the FlightLine
            // product type, the list stays empty.
            _menuItems.Clear();
            if (ApiController.Instance.ProductType != ProductType.FlightLine)//权限控制后，菜单中显示设置入口
            {
                var item = new DiyMenuItem("", false, () =>
                {
                    // Checking Visible stops a second dialog from being opened while the settings
                    // window is already showing.
                    if (!ChartConfigWindow.GetInstance().Visible)
                    {
                        ChartConfigWindow.GetInstance().ShowDialogWithLayer();
                    }
                });
                item.Header = "图表设置";
                _menuItems.Add(item);
            }

        }

        #endregion IDiyMenuItemSettable

        #region 方法

        /// <summary>
        /// Stores the group and hands it to the trend and candle child groups when they exist.
        /// </summary>
        public void AdjustCastGroup(WidgetGroup castGroup)
        {
            this.CastGroup = castGroup;

            if (_trendChartGroup != null)//分时
            {
                _trendChartGroup.CastGroup = this.CastGroup;
            }
            if (_candleChartGroup != null)//k线       
            {
                _candleChartGroup.CastGroup = this.CastGroup;
            }
        }

        #region 周期相关
        /// <summary>
        /// 保存周期的选择记忆，周期配置表含有带不存储周期记忆的配置
        /// </summary>
        private void SavePeriodMemory()
        {
            // Does nothing when LocalSelectedNeedSave is false. A null selected command is saved
            // as an empty string. Otherwise name, command, period Id and period name are saved as
            // JSON under PeriodKey.
            if (!this.LocalSelectedNeedSave) return;

            var periodJson = this._localSelectCommand == null ? string.Empty : JsonParser.Instanse.Serialize(new { name = _localSelectCommand.name, command = _localSelectCommand.command, periodId = _localSelectCommand.period?.Id(), periodName = _localSelectCommand.period?.name });
            var config = GetPeriodMemoryConfig();
            // The value is stored only when GetPeriodMemoryConfig returns a store, which happens
            // only for the "small" memory type.
            if (config != null)
            {
                config.SetPeriodValue(this.PeriodKey, periodJson);
            }
        }

        /// <summary>
        /// 获取配置表中的周期状态，用于初始化tab按钮选中的周期，
        /// 
        /// </summary>
        /// <returns></returns>
        private QuotationBarCommandInfo GetPeriodMemory()
        {
            // Returns null when there is no chart context, no memory store, or no stored string
            // for PeriodKey. In every other case it syncs the trend combo box before building the
            // command.
            if(_chartContext == null) return null;
            
            var config = GetPeriodMemoryConfig();
            if (config != null)
            {
                var periodStr = config.GetPeriodValue(this.PeriodKey, "");
                if(!string.IsNullOrEmpty(periodStr))
                {
                    var model = JsonParser.Instanse.DeserializeToStr<QuotationChartGroupPeriodModel>(periodStr);
                    // 此处只能同步分时多周期，避免一进来就是三日关闭多周期，结果暂存周期已经记忆了多周期的情况
                    SyncTrendComboBoxFromMemory();
                    return new QuotationBarCommandInfo(model.CommandName, model.CommandInfo, new Period(model.CommandPeriod, model.PeriodName));
                }
            }
            return null;
        }

        /// <summary>
        /// 获取周期记忆配置的配置项
        /// </summary>
        /// <returns></returns>
        private SimplePageConfig GetPeriodMemoryConfig()
        {
            // Only the "small" memory type maps to a store, the owner window's right small-chart
            // config. Every other type returns null, which turns off period memory.
            if (_chartContext.PeriodMemType == "small")
            {
                return this._ownerWindow.RightSmallChartConfig;
            }
            return null;
        }
        #endregion
        #endregion 方法

        #region 获取组件事件
        //新加事件这边往下添加

        public event Action<bool> HandleFullScreenEvent;
        public event Action LeftCollassed = null;
        public event Action RightCollassed = null;
        public event Action<Visibility> F10PageVisibleChanged; //用来控制jxpage上的按钮的图片

        public event DependencyPropertyChangedEventHandler TrendIsVisibleChanged;
        public event DependencyPropertyChangedEventHandler CandleIsVisibleChanged;
        /// <summary>
        /// Like IsTrendVisible, these are false when the child is missing or hidden by itself or an
        /// ancestor.
        /// </summary>
        public bool IsCandleVisible => _candleChartGroup != null && _candleChartGroup.IsVisible;
        public bool IsTickVisible => _tickChartGroup != null && _tickChartGroup.IsVisible;

        #endregion 获取组件事件

        #region 应用方式的组件切换
        #region 21.11.26 有了新需求要求MainChartGroup能响应以下4中事件

        /// <summary>
        /// Only one target gets the hotkey: the first visible one in the order trend, candle, tick,
        /// then the multi-period page. On that page it goes to the focused widget, if there is one.
        /// When nothing is visible, the hotkey is dropped.
        /// </summary>
        private void SendShortCutToChartGroup(HotkeyEnum hotkeyEnum, object paramter = null)
        {
            if (_trendChartGroup != null && _trendChartGroup.IsVisible)
            {
                (_trendChartGroup as IChartGroupShortCut).ShortCutNotify(hotkeyEnum, paramter);
            }
            else if (_candleChartGroup != null && _candleChartGroup.IsVisible)
            {
                (_candleChartGroup as IChartGroupShortCut).ShortCutNotify(hotkeyEnum, paramter);
            }
            else if (_tickChartGroup != null && _tickChartGroup.IsVisible)
            {
                (_tickChartGroup as IChartGroupShortCut).ShortCutNotify(hotkeyEnum, paramter);
            }
            else if (_mutilPeriodPage != null && _mutilPeriodPage.IsVisible)
            {
                if (_mutilPeriodPage.FocusedWidget == null) return;
                (_mutilPeriodPage.FocusedWidget as IChartGroupShortCut).ShortCutNotify(hotkeyEnum, paramter);
            }
        }
        #endregion

        /// <summary>
        /// Unlike SetPeriodLink, there is no same-period check and no is_contans_period test.
        /// _isSetPeriodLink is not set, and non-trend periods go to ChangePage. _isChangingPeriod
        /// still blocks re-entry.
        /// </summary>
        public void ChangePeriodAndButton(Period period) 
        {
            if (_isChangingPeriod) return; //周期正在切换不允许再次切换
            this._isChangingPeriod = true;
            if (period == Periods.trend)//分时按照名称来判断
            {
                SetSelItemByCommand(QuotationBarCommand.trend);//分时和多日是command字段处理
            }
            else
            {
                var tagText = period.name;
                tagText = Languages.GetCurrentLanguageText(tagText);
                ChangePage(tagText);

            }
            this._isChangingPeriod = false;

        }

        #endregion 应用方式的组件切换

        #region 多显屏

        private void InitMultiPeriodPage()
        {
            // The multi-period page is created with this widget as its owner. It gets the current
            // security and the trend indicator set, then is added to the control grid and docked
            // to the top.
            _mutilPeriodPage = new MultiPeriodChartGroup(this, this._ownerWindow, _pageName);

            _mutilPeriodPage.security = this.security;
            _mutilPeriodPage.TrendIndicatorKeys = this.TrendIndicator;
            AddControlToGrid(_mutilPeriodPage);
            DockPanel.SetDock(_mutilPeriodPage, Dock.Top);
        }


        private void OpenMultiPeriodLaySelector()
        {
            // Each Layout value is increased by one before it is given to the selector, so a
            // Layout of [1, 2] becomes layoutInfo(2, 3).
            this._multiPeriodLayout.layout = new layoutInfo(_mutilPeriodPage.Layout[0] + 1, _mutilPeriodPage.Layout[1] + 1);
            _multiPeriodPop.StaysOpen = true;
            _multiPeriodPop.IsOpen = true;
            // Calling Stop before Start restarts the timer, so its interval counts from this
            // opening rather than from an earlier one.
            _multiTimer.Stop();
            _multiTimer.Start();
        }



        #endregion 多显屏

        #region 静态常量
        /// <summary>
        /// This 11-value list adds a half-day option before the same 1–10 day counts that
        /// TrendCounts holds.
        /// </summary>
        private static readonly double[] TrendCountsWithHalfDay = { 0.5, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        //单日:0.5天     多日: 1～10天
        private static readonly double[] TrendCounts = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

        #endregion

        #region 自定义快捷键

        /// <summary>
        /// 发送期权下单二次弹窗
        /// </summary>
        private async void SendOptionTrideBoxOpen()
        {
            // 判断认购期权交易权限
            ResultModel<string>? isForbidCall = null;
            // The order box opens only when IsForbidFutOrder returns false. The async void method
            // first records the action for analytics, then awaits the order code and sends it to
            // the trade entry service.
            if (!SecurityHelper.IsForbidFutOrder(security, out isForbidCall))
            {
                CbasControl.SendActionInPage((int)QuotationPageClick.QuotationKeyPart, CbasBurying.besh, "画线下单");
                var code = await FutureHelper.GetFutOrderCode(security);
                AppService.GetService<ITradeEntryService>().SendMessageWithLogin(StartType.optionFloatMain, MsgType.Ok, code);
            }
        }
        #endregion
    }
}
