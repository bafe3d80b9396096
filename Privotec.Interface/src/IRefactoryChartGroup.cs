/*
 * Sets out the shared contract for chart group modules, built on indicator key settings, chart
 * registration, global hot keys and Diy context. It adds layout initialisation, cross-line and
 * zoom switches, and the module period and type. It also adds the parent grid with a hit test for
 * the main chart, layout percentages, and flags for indicator icons, deputy dragging, the
 * watermark and drawline panel change notices.
 */
using System.Windows;
using System.Windows.Controls;
using Flight.Base;

namespace Privotec.Interface
{
    #region 通用功能部分以下
    /// <summary>
    /// Any implementer must also satisfy IIndictorKeysSettable, so it carries all of that
    /// interface's indicator key, shortcut list and panel switch members too.
    /// </summary>
    public interface IRefactoryChartGroup : IIndictorKeysSettable, IChartRegisterable, IHotKeyboardGlobal, IDiyContext
    {
        /// <summary>
        /// 重线模块需要实现的一个通用接口，以供统一业务逻辑调用（该方法内容需要同步业务要求，重绘模块的内容时记得参照业务代码）
        /// </summary>
        void InitializeLayout();

        // 日线时，不显示交叉线
        bool is_have_cross_line { get; set; }

        // 从配置文件读日线时，不显示交叉线，或者开关是否显示交叉线
        bool menu_is_show_cross_line { get; set; }

        //
        // 摘要:
        //     表示在十字线不显示时能放大缩小图表。
        bool ZoomEnableWhenCrossLineHidden { get; set; }

        //
        // 摘要:
        //     ture：表示显示主图按钮，用于在全屏模式下返回去普通模式
        bool IsShowMainChartBtn { get; set; }

        //
        // 摘要:
        //     模块的K线周期
        Privotec.Core.Period module_period { get; set; }

        //
        // 摘要:
        //     模块类型
        ChartGroupBusType ChartGroupType { get; set; }

        /// <summary>
        /// 确定弹出窗口定位时的下标记单位
        /// </summary>
        string SubPageName { get; set; }

        //
        // 摘要:
        //     父级grid组件。
        Grid ParentGrid { get; set; }

        //
        // 摘要:
        //     传入界面某个点，获取这个点当前是否可以落在mainchart上。
        //
        // 参数:
        //   point:
        //     IRefactoryChartGroup接口中的Parentgrid使用的坐标系统
        bool IsOutOfMainChartRange(Point point);

        /// <summary>
        /// 图表区域布局参数，单位为百分比
        /// </summary>
        ChartGridLayoutParams ChartGridLayoutSetting { get; set; }

        //
        // 摘要:
        //     值：ture,画线控制面板显示状态有变化,就发布消息通知。
        bool DrawlineControlVisibleChanged { get; set; }

        //
        // 摘要:
        //     当模块数据需要填充时，显示文字标签
        bool CanShowWaterMark { get; set; }

        /// <summary>
        /// The four flags here cover main indicator settings, the main indicator close icon, the
        /// indicator change icon and double-click to the main chart group. All four are readable
        /// and settable.
        /// </summary>
        bool IsMainIndicatorSettingEnable { get; set; }

        bool IsMainIndicatorCloseIconEnable { get; set; }

        bool IsIndicatorChangeIconEnable { get; set; }

        bool IsDoubleClickToMainChartGroup { get; set; }

        //
        // 摘要:
        //     允许拖动分割副图。
        bool IsAllowDeputyDrag { get; set; }

        //
        // 摘要:
        //     图表上下文环境
        ChartDisplayContext ChartDisContext { get; set; }
    }
    #endregion
}
