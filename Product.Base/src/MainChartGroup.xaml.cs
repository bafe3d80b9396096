/*
 * Builds the chart's top toolbar and keeps its tooltips current. InitChartTabBar creates or wires
 * every part of the toolbar. Depending on flags, it adds the collapse and full-screen arrows, the
 * multi-period tag and the stock-profile tag. It always docks a right-hand panel of icon buttons
 * and sets up a middle panel holding the period panel, a period combo tag and a "more periods"
 * popup tag. Most tags carry a QuotationBarCommandInfo in Tag and send Checked to
 * HandleTabBarCommand and Unchecked to TabBarUnchecked. When one of five hotkeys changes,
 * UpdateToolTipText rebuilds the icon tooltips from the enabled global hotkey list.
 */
using Flight.API;
using Flight.Base;
using Privotec.BusinessModule;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;
using Timer = System.Timers.Timer;
using Privotec.Interface.Rpc;
using System.Windows.Threading;
using JetBrains.Annotations;


namespace Product.Base
{
    #region 主图Toolbar

    public partial class MainChartGroup : Widget, ISecuritySettable, IMainChartGroupParamter, IMainChartGroupPageInteractive, IChartGroupMouseOver, IDiyConfig, IDiyMenuItemSettable, IHotKeyboardGlobal, IChartPeriodLinkage
    {
        #region 主图上工具条

        /// <summary>
        /// Runs the whole setup in one pass. Each call subscribes every handler again, including
        /// the console event and F10 command bindings, so a second call would make each handler run
        /// twice per event.
        /// </summary>
        private void InitChartTabBar()
        {
            // The left and right collapse buttons and the full-screen button are created only when
            // the arrow flag is set. Otherwise _fullscreenButton is never set up here, which
            // UpdateToolTipText has to allow for.
            if (ISToolBoxArrowShow)
            {
                MakeLeftCollassedButton();
                MakeRightCollapsedButton();
                MakeFullScreenButton();
            }

            #region 右侧工具栏按钮

            // Icons are added to the right panel in this order: more options, chart link,
            // screenshot, trade line (optional), warning line, draw line. Each gets its own
            // MouseLeftButtonUp handler rather than a shared command.
            _rightPanel.AddChild(_moreOptionIcon, Dock.Right);
            _moreOptionIcon.MouseLeftButtonUp += _moreOptionIcon_MouseLeftButtonUp;

            _rightPanel.AddChild(_chartLinkIcon, Dock.Right);
            _chartLinkIcon.MouseLeftButtonUp += ChartLinkIcon_MouseLeftButtonUp;

            _rightPanel.AddChild(_screenShotIcon, Dock.Right);
            _screenShotIcon.MouseLeftButtonUp += ScreenShot_MouseLeftButtonUp;

            // The trade-line icon is left out for ProductType.I. UpdateToolTipText still assigns
            // its tooltip either way.
            if (ApiController.Instance.ProductType != ProductType.I)
            {
                _rightPanel.AddChild(_tradeLineIcon, Dock.Right);
                _tradeLineIcon.MouseLeftButtonUp += TradeLineIcon_MouseLeftButtonUp;
            }

            _rightPanel.AddChild(_warnLineIcon, Dock.Right);
            _warnLineIcon.MouseLeftButtonUp += WarnLineIcon_MouseLeftButtonUp;

            _rightPanel.AddChild(_drawlineIcon, Dock.Right);
            _drawlineIcon.MouseLeftButtonUp += DrawlineIcon_MouseLeftButtonUp;

            #endregion 右侧工具栏按钮

            #region 周期按钮

            // Called before the trend tag is built, because _trendComboBox is then used as that
            // tag's Content.
            CreateTrendDropDown();

            _trendTag = new PrivotecTag
            {
                Margin          = new Thickness(2),
                Padding         = new Thickness(0),
                BorderThickness = new Thickness(0),
                Content         = _trendComboBox,
                GroupName = _radioBtnGroupName,
                Name      = "TrendSelector",
            };
            _trendTag.SetValue(ContentControlExtension.ForegroundKeyProperty, BrushKeys.C2);
            _trendTag.SetValue(ContentControlExtension.BackgroundKeyProperty, BrushKeys.F3);
            _trendTag.SetValue(ContentControlExtension.BorderBrushKeyProperty, BrushKeys.L2);
            _trendTag.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
            _trendTag.BorderThickness   = new Thickness(1);
            // The trend tag carries a Period command for the trend period. Unlike the other period
            // tags it gets no Checked handler; it reacts through PreviewMouseDown instead.
            _trendTag.Tag               = new QuotationBarCommandInfo("Common.TimeSharing", QuotationBarCommand.Period, Privotec.Core.Periods.trend);
            _trendTag.PreviewMouseDown += new MouseButtonEventHandler(CmbTrendTag_PreviewMouseDown);
            _chartTabBar.Children.Add(_trendTag);

            // The daily tag uses AutoPeriod rather than Period. AddButton puts it straight into
            // _chartTabBar after the trend tag, ahead of the right and middle panels added next.
            _candleTag = AddButton("Common.DailyCandle", "日线", QuotationBarCommand.AutoPeriod, Privotec.Core.Periods.day);

            #endregion 周期按钮

            #region 周期按钮的中间层

            // The right panel is docked right and the middle panel left. Both come after the trend
            // and daily tags in _chartTabBar's child order.
            _chartTabBar.AddChild(_rightPanel, Dock.Right);
            _chartTabBar.AddChild(_midPanel, Dock.Left);

            // _periodPanel goes in first inside the middle panel, so tags made by AddPeriodButton
            // sit left of the period combo, more-periods and feature tags.
            _midPanel.Children.Add(_periodPanel);

            //初始化周期下拉框
            _cmbPeriod.SetValue(ControlExtension.BackgroundKeyProperty, BrushKeys.Transparent);
            _cmbPeriod.SetValue(ControlExtension.BorderBrushKeyProperty, BrushKeys.Transparent);

            _cmbPeriodTag.SetValue(ContentControlExtension.ForegroundKeyProperty, BrushKeys.C2);
            _cmbPeriodTag.SetValue(ContentControlExtension.BackgroundKeyProperty, BrushKeys.F3);
            _cmbPeriodTag.SetValue(ContentControlExtension.BorderBrushKeyProperty, BrushKeys.L2);
            _cmbPeriodTag.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
            _cmbPeriodTag.BorderThickness    = new Thickness(1);
            _cmbPeriodTag.GroupName          = _radioBtnGroupName;
            // The period combo tag joins the shared radio group but starts collapsed. Its clicks,
            // like the trend tag's, are caught in PreviewMouseDown.
            _cmbPeriodTag.Visibility         = Visibility.Collapsed;
            _cmbPeriodTag.Content            = _cmbPeriod;
            _cmbPeriodTag.PreviewMouseDown  += CmbPeriodTag_PreviewMouseDown;
            _midPanel.Children.Add(_cmbPeriodTag);

            #region 更多周期初始化信息

            _morePeriodSelector.SetValue(PanelExtension.BackgroundKeyProperty, BrushKeys.F1);

            var popupBorder = new Border { BorderThickness = new Thickness(1) };
            popupBorder.SetResourceReference(System.Windows.Controls.Border.BorderBrushProperty, BrushKeys.T1);
            popupBorder.Child = _morePeriodSelector;

            _morePeriodDropDownPopup.Child           = popupBorder;
            _morePeriodDropDownPopup.Placement       = PlacementMode.Bottom;
            // The initializer puts the tag in the radio group, but GroupName is cleared again
            // below. In the end the more-periods tag belongs to no group and acts only through
            // Click.
            _morePeriodTag                           = new PrivotecTag
            {
                Margin      = new Thickness(2),
                Padding     = new Thickness(7, 0, 7, 0),
                Content     = "▪▪▪",
                GroupName   = _radioBtnGroupName,
            };
            _morePeriodTag.SetValue(ContentControlExtension.ContentKeyProperty, "Common.MorePeriod");
            // The popup opens directly below the more-periods tag; its content is
            // _morePeriodSelector inside a one-pixel border.
            _morePeriodDropDownPopup.PlacementTarget = _morePeriodTag;
            _morePeriodTag.GroupName     = "";
            _morePeriodTag.Click        += new RoutedEventHandler(MorePeriodTag_Click);
            _morePeriodTag.SetValue(ContentControlExtension.ForegroundKeyProperty, BrushKeys.C2);
            _morePeriodTag.SetValue(ContentControlExtension.BackgroundKeyProperty, BrushKeys.F3);
            _morePeriodTag.SetValue(ContentControlExtension.BorderBrushKeyProperty, BrushKeys.L2);
            _morePeriodTag.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
            _midPanel.Children.Add(_morePeriodTag);

            #endregion 更多周期初始化信息

            #endregion 周期按钮的中间层

            #region 其他功能按钮

            // The multi-period tag gets no GroupName. It is switched separately from the period
            // tags, yet still routes Checked and Unchecked to the shared handlers.
            if (ISToolBoxMultiperiodShow)
            {
                _multiPeriodModeTag = new PrivotecTag
                {
                    Margin  = new Thickness(2),
                    Padding = new Thickness(7, 0, 2, 0),
                };
                // The split button has two hit areas: the title handles left mouse down, and the
                // drop-down arrow handles preview left mouse down to open the layout picker.
                MultiPeriodSplitButton      =  new Split_Button("多周期图", "Charting.MutilPeirod");
                MultiPeriodSplitButton.title.MouseLeftButtonDown += new MouseButtonEventHandler(MultiPeriodTitle_MouseLeftButtonDown);
                MultiPeriodSplitButton.DropDownButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MultiPeriodDropBtn_PreviewMouseLeftButtonDown);

                _multiPeriodModeTag.Content   = MultiPeriodSplitButton;

                // The layout selector is built with false and 4, and its layoutchanged event feeds
                // _multiPeriodLayout_layoutchanged.
                _multiPeriodLayout = new layoutSelector(false, 4);
                _multiPeriodLayout.layoutchanged += _multiPeriodLayout_layoutchanged;
                _multiPeriodPop.Child             = _multiPeriodLayout;
                // The offsets are relative to the drop-down button: the popup opens 2 pixels lower
                // and 55 pixels further left than the plain bottom placement.
                _multiPeriodPop.VerticalOffset   += 2;
                _multiPeriodPop.HorizontalOffset += -55;

                _multiPeriodPop.PlacementTarget                           = MultiPeriodSplitButton.DropDownButton;
                _multiPeriodPop.Placement                                 = PlacementMode.Bottom;
                // System.Timers.Timer raises Elapsed on a thread-pool thread unless a
                // SynchronizingObject is set, so Timer_Elapsed does not start on the UI thread.
                _multiTimer.Elapsed                                      += new ElapsedEventHandler(Timer_Elapsed);
                _multiPeriodModeTag.Tag                                   = new QuotationBarCommandInfo("", QuotationBarCommand.Multi_Period, Privotec.Core.Periods.day);
                _multiPeriodModeTag.Name                                  = "多周期图";
                _multiPeriodModeTag.SetValue(ContentControlExtension.ForegroundKeyProperty, BrushKeys.C2);
                _multiPeriodModeTag.SetValue(ContentControlExtension.BackgroundKeyProperty, BrushKeys.F3);
                _multiPeriodModeTag.SetValue(ContentControlExtension.BorderBrushKeyProperty, BrushKeys.L2);
                // IsChecked is set before the Checked and Unchecked handlers are attached, so this
                // assignment never reaches HandleTabBarCommand.
                _multiPeriodModeTag.IsChecked   = false;
                _multiPeriodModeTag.Checked    += new RoutedEventHandler(HandleTabBarCommand);
                _multiPeriodModeTag.Unchecked  += new RoutedEventHandler(TabBarUnchecked);
                _midPanel.Children.Add(_multiPeriodModeTag);
            }

            if (ISToolBoxSecurityInfoShow)
            {
                // The stock-profile tag joins the radio group and carries an Option command.
                // Checking it therefore unselects whichever period tag was selected.
                _f10Tag = new PrivotecTag
                {
                    Margin      = new Thickness(2),
                    Padding     = new Thickness(7, 0, 7, 0),
                    Content     = "个股资料",
                    GroupName   = _radioBtnGroupName,
                };
                _f10Tag.SetValue(ContentControlExtension.ContentKeyProperty, "Common.StockProfile");
                _f10Tag.SetValue(ContentControlExtension.ForegroundKeyProperty, BrushKeys.C2);
                _f10Tag.SetValue(ContentControlExtension.BackgroundKeyProperty, BrushKeys.F3);
                _f10Tag.SetValue(ContentControlExtension.BorderBrushKeyProperty, BrushKeys.L2);
                _f10Tag.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
                _f10Tag.Tag                = new QuotationBarCommandInfo("", QuotationBarCommand.Option, Privotec.Core.Periods.day);
                _f10Tag.Checked           += new RoutedEventHandler(HandleTabBarCommand);
                _f10Tag.Unchecked         += new RoutedEventHandler(TabBarUnchecked);
                _midPanel.Children.Add(_f10Tag);
                // Listens for the F10 URL change command on the owner window's command bindings.
                // This happens only when the profile tag exists.
                ConsoleCommands.F10_url_change_cast.GetCommandBinding(_ownerWindow).Executed += OnF10UrlChange;
            }
            #region 盯盘设置

            _btnDiy.Click += Btn_diy_Click;

            _btnOk.Click += Btn_ok_Click;

            #endregion 盯盘设置
            #endregion 其他功能按钮
            // Keeps tooltips in step with hotkey changes made elsewhere; UpdateToolTipWhenChange
            // filters which changes matter.
            AppService.GetService<IConsoleEventService>().ChangeHotKeyExplain += UpdateToolTipWhenChange;
        }

        /// <summary>
        /// Opens the more-options context menu and anchors it to the icon that was clicked.
        /// </summary>
        private void _moreOptionIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _moreOptionContextMenu.IsOpen = true;
            _moreOptionContextMenu.PlacementTarget = _moreOptionIcon;
        }
        private void UpdateToolTipWhenChange(HotkeyEnum hotkeyEnum)
        {
            // Only these five hotkeys appear in tooltips, so changes to any other hotkey cause no
            // refresh.
            if ((hotkeyEnum == HotkeyEnum.FullScreenDisplay) || (hotkeyEnum == HotkeyEnum.OpenDrawLineTool)
                || (hotkeyEnum == HotkeyEnum.DrawLineWarning) || (hotkeyEnum == HotkeyEnum.ScreenShotShare)
                || (hotkeyEnum == HotkeyEnum.TradeDrawLine))
            {
                UpdateToolTipText();
            }
        }

        private void UpdateToolTipText()
        {
            // Looks up the key only among enabled global entries. SingleOrDefault throws if two
            // enabled entries share the same enum, and yields null if none exists. The placeholder
            // "无" becomes empty, so for example a value of Ctrl+P gives "全屏展开Ctrl+P", while "无"
            // gives just "全屏展开".
            var hotKeyValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.FullScreenDisplay)?.GlobalHotKeyValue;
            hotKeyValue = (hotKeyValue == "无") ? string.Empty : hotKeyValue;
            // A full-screen button without a tooltip ends the method here, so none of the other
            // icon tooltips are refreshed either.
            if (_fullscreenButton.ToolTip is null)
            {
                return;
            }
            // The current tooltip text tells whether the button is in expand or exit state. Only
            // the hotkey suffix changes; the state is kept.
            if (_fullscreenButton.ToolTip.ToString().Contains("全屏展开"))
            {
                _fullscreenButton.ToolTip = ("全屏展开" + hotKeyValue);
            }
            else
            {
                _fullscreenButton.ToolTip = ("退出全屏" + hotKeyValue);
            }

            hotKeyValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.OpenDrawLineTool)?.GlobalHotKeyValue;
            hotKeyValue = (hotKeyValue == "无") ? string.Empty : hotKeyValue;
            _drawlineIcon.ToolTip  = ("画线" + hotKeyValue);

            hotKeyValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.DrawLineWarning)?.GlobalHotKeyValue;
            hotKeyValue = (hotKeyValue == "无") ? string.Empty : hotKeyValue;
            _warnLineIcon.ToolTip  = ("画线预警" + hotKeyValue);

            // While futures trading is logged out or still logging in, the trade-line tooltip
            // shows no hotkey, even if one is bound.
            if (FlightCacheHelper.FuturesLoginState == FlightState.NoLogin || FlightCacheHelper.FuturesLoginState == FlightState.Logining)
            {
                _tradeLineIcon.ToolTip = ("画线下单" );
            }
            else
            {
                hotKeyValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.TradeDrawLine)?.GlobalHotKeyValue;
                hotKeyValue = (hotKeyValue == "无") ? string.Empty : hotKeyValue;
                _tradeLineIcon.ToolTip = ("画线下单" + hotKeyValue);
            }

            hotKeyValue = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.ScreenShotShare)?.GlobalHotKeyValue;
            hotKeyValue = (hotKeyValue == "无") ? string.Empty : hotKeyValue;
            _screenShotIcon.ToolTip  = ("截图分享" + hotKeyValue);
        }

        /// <summary>
        /// Adds a text tag to _periodPanel. The name serves both as displayed content and as the
        /// label in its command info. Unlike AddButton, no ContentKeyProperty is set, so the text
        /// stays exactly as passed.
        /// </summary>
        private PrivotecTag AddPeriodButton(string name, QuotationBarCommand command, Privotec.Core.Period period)
        {
            var tag = new PrivotecTag
            {
                TagType = TagType.Text,
                Content = name,

                Margin    = new Thickness(2),
                Padding   = new Thickness(7, 1, 7, 1),
                GroupName = _radioBtnGroupName,

                Tag = new QuotationBarCommandInfo(name, command, period)
            };
            tag.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
            tag.SetValue(ContentControlExtension.ForegroundKeyProperty, BrushKeys.C2);
            tag.SetValue(ContentControlExtension.BackgroundKeyProperty, BrushKeys.F3);
            tag.SetValue(ContentControlExtension.BorderBrushKeyProperty, BrushKeys.L2);

            // Period tags share the radio group and the tab-bar handlers, so selecting one reaches
            // HandleTabBarCommand through Checked.
            tag.Checked += new RoutedEventHandler(HandleTabBarCommand);
            tag.Unchecked += new RoutedEventHandler(TabBarUnchecked);
            _periodPanel.Children.Add(tag);
            return tag;
        }

        /// <summary>
        /// Adds a tag straight to _chartTabBar rather than to a panel. content_key goes into
        /// ContentKeyProperty, and content is both the initial Content and the label stored in the
        /// command info.
        /// </summary>
        public PrivotecTag AddButton(string content_key, string content, QuotationBarCommand command, Privotec.Core.Period period)
        {
            var tag = new PrivotecTag
            {
                Margin    = new Thickness(2),
                Padding   = new Thickness(7, 1, 7, 1),
                Content   = content,
                GroupName = _radioBtnGroupName
            };
            tag.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));

            tag.SetValue(ContentControlExtension.ContentKeyProperty, content_key);
            tag.SetValue(ContentControlExtension.ForegroundKeyProperty, BrushKeys.C2);
            tag.SetValue(ContentControlExtension.BackgroundKeyProperty, BrushKeys.F3);
            tag.SetValue(ContentControlExtension.BorderBrushKeyProperty, BrushKeys.L2);

            tag.Tag = new QuotationBarCommandInfo(content, command, period);

            // Attached after Tag is set, so HandleTabBarCommand can always read the command info
            // from the sender.
            tag.Checked   += new RoutedEventHandler(HandleTabBarCommand);
            tag.Unchecked += new RoutedEventHandler(TabBarUnchecked);
            _chartTabBar.Children.Add(tag);
            return tag;
        }

        #endregion 主图上工具条
    }
    #endregion 主图Toolbar
}
