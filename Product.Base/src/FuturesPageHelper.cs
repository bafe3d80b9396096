/*
 * Builds the chart widgets and page layout used on futures pages. MakeLayouter puts any main
 * element on the left and two chart widgets stacked in a right column. MakeMiniTrendChart and
 * MakeMiniCandleChart create compact minute and daily chart groups, set up their indicators and
 * attach a context menu taken from the shared static menu lists. Both mini builders gather chart
 * functions into one list and register it on the widget in a single call. A double-click on a mini
 * trend chart goes to a static handler, which sends the chart's security to its window's quotation
 * page and opens the trend tab.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Core;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;

namespace Product.Base
{
    public class FuturesPageHelper
    {
        /// <summary>
        /// 创建主区域与右侧上下两个图表的布局
        /// </summary>
        public static FuturesLayout MakeLayouter(UIElement wid, Widget chart1, Widget chart2, GridLength right_column_length)
        {
            // Each chart is wrapped in its own single-widget container, with empty title strings
            // and a visible state, so the layout slots receive containers rather than the bare
            // chart widgets.
            WidgetContainer top_container = new WidgetContainer(false);
            top_container.HideHeader(false);
            top_container.SetSingleWidget(chart1, "", "", Visibility.Visible);

            WidgetContainer bottom_container = new WidgetContainer(false);
            bottom_container.HideHeader(false);
            bottom_container.SetSingleWidget(chart2, "", "", Visibility.Visible);

            FuturesLayout layout = new FuturesLayout();
            // The root is split left to right. The left column gets a 100-star width and the right
            // column gets right_column_length. With a 300-pixel right column the left takes all
            // remaining width; with a 50-star right column the left takes two thirds.
            List<FuturesLayout> columns = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);
            FuturesLayout left_layout = columns[0];
            // The right column is split evenly from top to bottom. Indices 0 and 1 are read, so
            // this must yield at least two rows.
            List<FuturesLayout> right_rows = columns[1].DivideToChildsAverage(Dock.Top);
            FuturesLayout top_layout = right_rows[0];
            FuturesLayout bottom_layout = right_rows[1];
            // The name is set on column definition index 2, not 1, so the two-way split must
            // produce at least three column definitions on the root.
            layout.ColumnDefinitions[2].Name = "RightColumn";

            // Content is attached only after the grid structure exists: the main element on the
            // left, the first chart at top right and the second below it.
            left_layout.SetContent(wid);
            top_layout.SetContent(top_container);
            bottom_layout.SetContent(bottom_container);

            return layout;
        }

        /// <summary>
        /// 创建分时简示图WidgetGroup
        /// </summary>
        public static Widget MakeMiniTrendChart(List<Privotec.Interface.ComponentType> listType)
        {
            // The chart group comes from the module host under the RefactoryChartGroup key and is
            // built for the minute family. Unlike the candle builder, no owner window is passed to
            // CreateObject.
            Widget widget = (ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup) as IChartGroupAgent).MakeChartGroup(ChartFamily.minute) as Widget;

            // This is set before the type check, so it applies even when the rest of the setup is
            // skipped.
            widget.CastGroup = WidgetGroups.InLayout;

            IRefactoryChartGroup refactoryGroup = widget as IRefactoryChartGroup;
            // All further setup, including the context menu and the double-click handler, runs
            // only when the group implements IRefactoryChartGroup. Otherwise the widget is
            // returned with just its cast group set.
            if (refactoryGroup != null)
            {
                // The cross-line flag is set before InitializeLayout and the remaining flags after
                // it; the candle builder keeps the same order.
                refactoryGroup.is_have_cross_line = true;
                refactoryGroup.InitializeLayout();
                refactoryGroup.IsShowMainChartBtn = false;
                refactoryGroup.OuterSetIndicatorPanelVisible(false, false);
                refactoryGroup.IsEnableIndicatorTitlePanel = false;
                // The available set holds only the trend volume indicator, while the opened set
                // also includes the trend average indicator.
                refactoryGroup.AllIndicatorKeys = new HashSet<string>() { IndicatorIds.TrendVolumeIndicatorId };
                refactoryGroup.OpenedIndicatorKeys = new HashSet<string>() { IndicatorIds.TrendVolumeIndicatorId, IndicatorIds.TrendAverageIndicatorId };
                // Only the trend builder loads indicators per security and turns off
                // multiple-trend support.
                refactoryGroup.IsLoadIndicatorsBySecurity = true;
                (widget as ITrendChartGroupSettable).IsSupportMultipleTrend = false;

                // The component agent is a separate module-host object that performs menu binding
                // and function setup for the chart.
                IComponentAgent component_agent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent) as IComponentAgent;

                // This list is passed by ref to both setup calls, which may append to it or
                // replace it. Only its final contents are registered on the widget.
                List<IChartFunction> all_registered_functions = new List<IChartFunction>();

                // Menu items come from TrendMiniMenuList, the compact menu defined below, in list
                // order.
                component_agent.BindChartGroupContextMenu(widget as IRefactoryChartGroup, TrendMiniMenuList, ref all_registered_functions);

                // Functions for the requested component types are set up for the minute family and
                // gathered into the same list as the menu functions.
                component_agent.InitFunctionByComponentType(ChartFamily.minute, listType, ref all_registered_functions, false, false);
                component_agent.RegisterFunctionByComponentType(widget as IChartRegisterable, all_registered_functions);

                // The handler is static, so subscribing it holds no helper instance. Each created
                // widget gets its own subscription, and the handler reacts only to double-clicks.
                widget.MouseLeftButtonDown += MiniTrendChartGroup_MouseLeftButtonDown;
            }

            return widget;
        }

        /// <summary>
        /// 创建日K简示图WidgetGroup
        /// </summary>
        public static Widget MakeMiniCandleChart(List<Privotec.Interface.ComponentType> listType, LayoutWindow window)
        {
            // The daily chart group is created with the owner window passed to the module host and
            // built for the day family. Its result is cast without a type check, so every
            // following line assumes it is an IRefactoryChartGroup.
            Widget widget = (ModuleHost.CreateObject(WidgetKeys.RefactoryChartGroup, window) as IChartGroupAgent).MakeChartGroup(ChartFamily.day) as Widget;

            (widget as IRefactoryChartGroup).is_have_cross_line = true;
            (widget as IRefactoryChartGroup).InitializeLayout();
            // Here the cast group is set after InitializeLayout, whereas the trend builder sets it
            // first.
            widget.CastGroup = WidgetGroups.InLayout;

            (widget as IRefactoryChartGroup).IsDoubleClickToMainChartGroup = true;
            (widget as IRefactoryChartGroup).IsShowMainChartBtn = false;
            (widget as IRefactoryChartGroup).OuterSetIndicatorPanelVisible(false, false);
            (widget as IRefactoryChartGroup).IsEnableIndicatorTitlePanel = false;

            (widget as IRefactoryChartGroup).IsMainIndicatorSettingEnable = false;
            (widget as IRefactoryChartGroup).IsMainIndicatorCloseIconEnable = false;

            (widget as IRefactoryChartGroup).AllIndicatorKeys = new HashSet<string>() { IndicatorIds.CandleVolumeIndicatorId, IndicatorIds.CandleMaIndicatorId };
            (widget as IRefactoryChartGroup).OpenedIndicatorKeys = new HashSet<string>() { IndicatorIds.CandleVolumeIndicatorId, IndicatorIds.CandleMaIndicatorId };

            // This follows the same collect-then-register sequence as the trend builder: menu
            // binding from CandleMiniMenuList, then day-family component functions, then one
            // registration call on the widget.
            IComponentAgent component_agent = ModuleHost.CreateObject(WidgetKeys.RefactoryComponent) as IComponentAgent;

            List<IChartFunction> all_registered_functions = new List<IChartFunction>();

            component_agent.BindChartGroupContextMenu(widget as IRefactoryChartGroup, CandleMiniMenuList, ref all_registered_functions);

            component_agent.InitFunctionByComponentType(ChartFamily.day, listType, ref all_registered_functions, false, false);
            component_agent.RegisterFunctionByComponentType(widget as IChartRegisterable, all_registered_functions);

            return widget;
        }

        /// <summary>
        /// The menu lists are static and shared by every chart built from them. Entries appear in
        /// list order, and separator entries split them into groups. This field is not readonly, so
        /// reassigning it or changing its contents affects every later reader.
        /// </summary>
        public static List<MenuItemType> BaseMenuList = new List<MenuItemType>()
        {
            MenuItemType.gallery,
            MenuItemType.separator,

            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.separator,

            MenuItemType.period_link,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.separator,

            MenuItemType.windowpage_max,
        };

        /// <summary>
        /// Readonly only stops the field from being reassigned; the list itself stays mutable.
        /// Compared with BaseMenuList, it adds the period standard valuation table entry in its own
        /// group after the gallery.
        /// </summary>
        public static readonly List<MenuItemType> MultiPeriodMenuList = new List<MenuItemType>()
        {
            MenuItemType.gallery,
            MenuItemType.separator,

            MenuItemType.show_period_standard_valuation_table,
            MenuItemType.separator,

            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.separator,

            MenuItemType.period_link,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.separator,

            MenuItemType.windowpage_max,
        };

        /// <summary>
        /// This is the full-size trend menu. It ends with a separator followed by
        /// stop_portfolio_linkage, so that item sits alone in the final group.
        /// </summary>
        public static List<MenuItemType> TrendMenuList = new List<MenuItemType>()
        {
            MenuItemType.gallery,
            MenuItemType.n_period,
            MenuItemType.layout,
            MenuItemType.separator,

            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.outside_disk_abnormity,
            MenuItemType.set_current_to_default,
            MenuItemType.restore_default_chart,
            MenuItemType.separator,

            MenuItemType.adjust_k_line,
            MenuItemType.child_frame,
            MenuItemType.separator,

            MenuItemType.msg_share,
            MenuItemType.separator,

            MenuItemType.set_statistic_line,
            MenuItemType.set_enable_cross_line,
            MenuItemType.magnifier,
            MenuItemType.adjust_fq,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.separator,

            MenuItemType.windowpage_max,
            MenuItemType.export_data,

            MenuItemType.separator,
            MenuItemType.setting,

            MenuItemType.separator,
            MenuItemType.stop_portfolio_linkage,
        };

        /// <summary>
        /// This trend variant has no gallery, n_period and layout group, and it ends with a
        /// separator entry.
        /// </summary>
        public static List<MenuItemType> IntelliTradeTrendMenuList = new List<MenuItemType>()
        {
            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.outside_disk_abnormity,
            MenuItemType.separator,

            MenuItemType.child_frame,

            MenuItemType.separator,

            MenuItemType.set_statistic_line,
            MenuItemType.set_enable_cross_line,
            MenuItemType.magnifier,
            MenuItemType.adjust_fq,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.separator,

            MenuItemType.windowpage_max,
            MenuItemType.export_data,
            MenuItemType.separator,
        };

        /// <summary>
        /// MakeMiniTrendChart reads this list when binding the mini trend chart's context menu.
        /// </summary>
        public static List<MenuItemType> TrendMiniMenuList = new List<MenuItemType>()
        {
            MenuItemType.gallery,
            MenuItemType.separator,

            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.separator,

            MenuItemType.set_statistic_line,
            MenuItemType.adjust_fq,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.separator,

            MenuItemType.windowpage_max,
        };

        /// <summary>
        /// This is the full-size candle menu. Like TrendMenuList, it closes with
        /// stop_portfolio_linkage in its own group.
        /// </summary>
        public static List<MenuItemType> CandleMenuList = new List<MenuItemType>()
        {
            MenuItemType.gallery,
            MenuItemType.n_period,
            MenuItemType.layout,
            MenuItemType.separator,

            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.set_current_to_default,
            MenuItemType.restore_default_chart,
            MenuItemType.separator,

            MenuItemType.adjust_k_line,
            MenuItemType.show_period_standard_valuation_table,
            MenuItemType.separator,

            MenuItemType.msg_share,
            MenuItemType.separator,

            MenuItemType.enable_focus_on_new_bar,
            MenuItemType.new_specific_bar_autofocus,
            MenuItemType.time_jump_all,
            MenuItemType.magnifier,
            MenuItemType.time_jump_current,
            MenuItemType.adjust_fq,
            MenuItemType.period_link,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.separator,

            MenuItemType.windowpage_max,
            MenuItemType.export_data,
            MenuItemType.separator,

            MenuItemType.enable_indicator_panel,
            MenuItemType.setting,
            MenuItemType.separator,
            MenuItemType.stop_portfolio_linkage,
        };

        /// <summary>
        /// This candle variant drops the gallery group and adds enable_zooming and
        /// enable_show_full_chart_chb.
        /// </summary>
        public static List<MenuItemType> IntelliTradeCandleMenuList = new List<MenuItemType>()
        {
            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.separator,

            MenuItemType.show_period_standard_valuation_table,
            MenuItemType.separator,

            MenuItemType.enable_zooming,
            MenuItemType.enable_show_full_chart_chb,
            MenuItemType.separator,

            MenuItemType.enable_focus_on_new_bar,
            MenuItemType.new_specific_bar_autofocus,
            MenuItemType.time_jump_all,
            MenuItemType.magnifier,
            MenuItemType.time_jump_current,
            MenuItemType.adjust_fq,
            MenuItemType.period_link,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.separator,

            MenuItemType.windowpage_max,
            MenuItemType.export_data,
            MenuItemType.separator,

            MenuItemType.enable_indicator_panel,
        };

        /// <summary>
        /// MakeMiniCandleChart reads this list for the mini daily chart's context menu.
        /// </summary>
        public static List<MenuItemType> CandleMiniMenuList = new List<MenuItemType>()
        {
            MenuItemType.gallery,
            MenuItemType.separator,

            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.separator,

            MenuItemType.enable_zooming,
            MenuItemType.separator,

            MenuItemType.time_jump_all,
            MenuItemType.adjust_fq,
            MenuItemType.period_link,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.separator,

            MenuItemType.windowpage_max,
            MenuItemType.separator,

            MenuItemType.enable_indicator_panel,
        };

        /// <summary>
        /// Here windowpage_max shares a group with refresh_data and restore_chart instead of
        /// sitting after its own separator.
        /// </summary>
        public static List<MenuItemType> TickMenuList = new List<MenuItemType>()
        {
            MenuItemType.gallery,
            MenuItemType.separator,

            MenuItemType.keyboard_elf,
            MenuItemType.goto_f9,
            MenuItemType.add_self_bx,
            MenuItemType.separator,

            MenuItemType.refresh_data,
            MenuItemType.restore_chart,
            MenuItemType.windowpage_max,
            MenuItemType.separator,

            MenuItemType.setting,
        };

        /// <summary>
        /// A single click returns at once; only a ClickCount of 2 or more acts. The sender is
        /// expected to be the chart widget, and if it does not implement ISecuritySettable nothing
        /// happens.
        /// </summary>
        public static void MiniTrendChartGroup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount < 2)
            {
                return;
            }
            ISecuritySettable sender_singleton = sender as ISecuritySettable;
            if (sender_singleton != null)
            {
                // The argument carries the chart's current security, with where_from_else as its
                // origin.
                KeyboardElfResultCastArgs cast_arg = new KeyboardElfResultCastArgs()
                {
                    NewSecurity = sender_singleton.security,
                    FromType = WhereFromType.where_from_else
                };
                // sender is cast to Widget without a check. The owner window scopes the page
                // switch and both commands below.
                LayoutWindow window = (sender as Widget).GetOwnerWindow();

                // The quotation page is opened first, then the security is sent, then the trend
                // sub-page tab is selected by the trend period key.
                window.MainWidget.GotoPage(PageNames.QuotationPage, null);

                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(cast_arg, window);
                ConsoleCommands.quotation_active_sub_page_tabitem.ExecuteCommand(new sub_page_path_args(Periods.trend.Key), window);
            }
        }
    }
}
