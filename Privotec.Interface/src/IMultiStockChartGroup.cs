/*
 * Defines a grid of charts in which each chart shows a different security at one shared period.
 * The host lays out rows and columns, passes the securities, picks the focused and full-screen
 * security, and sets candle main, candle deputy and trend indicators by id. The paging, zoom and
 * reset methods take no arguments, so they act on the group's own current state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 多股同列是在某个代码类型下，同时展现的多个相同周期（与K线周期选择器右侧的周期选择按钮同一周期）下的图表
    /// </summary>
    public interface IMultiStockChartGroup
    {
        //
        // 摘要:
        //     通过K线周期选择器选择的周期。允许为设置为空，此时冻结在模块的加载周期
        Privotec.Core.Period GlobalPeriod { get; set; }

        /// <summary>
        /// ShowRightModule, ShowMainIndicatorInfor and ShowRiseFallInfo are write-only.
        /// RightModuleWidth below can also be read.
        /// </summary>
        bool ShowRightModule { set; }

        bool ShowMainIndicatorInfor { set; }

        bool ShowRiseFallInfo { set; }

        double RightModuleWidth { get; set; }

        /// <summary>
        /// 当前聚焦的商品图表行下标
        /// </summary>
        int CurrentSecurityIndex { get; set; }
        /// <summary>
        /// Hands out the indicator manager for the selector popup, so a caller can reach the toggle
        /// button lists and the restore calls.
        /// </summary>
        IIndicatorManage SelectorPopManage { get; set; }

        Privotec.Core.Security SecurityFullScreen { get; set; }

        List<Privotec.Core.Security> AllSecurities { get; set; }

        /// <summary>
        /// FocusIndex sits beside CurrentSecurityIndex. The contract keeps them as two separate
        /// values and does not tie one to the other.
        /// </summary>
        int FocusIndex { get; set; }

        /// <summary>
        /// Takes only an indicator id, unlike the SetCandle and SetTrend methods below, which also
        /// take a selected flag.
        /// </summary>
        void SetIndicatorKey(string indicatorId);

        /// <summary>
        /// Asynchronous, so the new row and column layout may not be in place until the returned
        /// task completes.
        /// </summary>
        Task SetColumnRowAsync(int rowCount, int colCount);

        void UpdateSecurities();

        /// <summary>
        /// 设置拥有最后更新时间的商品数据刷新；如数据没变化，则不执行操作
        /// </summary>
        /// <param name="securities">最后更新时间确认的商品数据</param>
        /// <param name="currentsecurity">当前选中的商品数据</param>
        Task SetLastSecurities(ICollection<Privotec.Core.Security> securities, Privotec.Core.Security currentsecurity);

        /// <summary>
        /// 显示或切换商品
        /// </summary>
        /// <param name="security"></param>
        void ChangeSelectedCode(Privotec.Core.Security security);

        #region 主副指标设置接口

        /// <summary>
        /// 设置K线主图中指标的选择
        /// </summary>
        void SetCandleMainIndicator(string indicatorId, bool isSelected);

        /// <summary>
        /// 设置K线副图中指标的选择
        /// </summary>
        void SetCandleDeputyIndicator(string indicatorId, bool isSelected);

        /// <summary>
        /// 设置分时主副图中指标的选择
        /// </summary>
        void SetTrendIndicator(string indicatorId, bool isSelected);

        #endregion

        /// <summary>
        /// 1分时图Table上方功能菜单的重置事件响应
        /// 2v5TD留出的内容菜单分发接口之一
        /// </summary>
        void SetChartReset();

        /// <summary>
        /// 放大图标显示区间
        /// </summary>
        void ZoomInChart();

        /// <summary>
        /// 缩小图表显示区间
        /// </summary>
        void ZoomOutChart();

        /// <summary>
        /// 转到上一页
        /// </summary>
        void GoToPreviousPage();

        /// <summary>
        /// 转到下一页
        /// </summary>
        void GoToNextPage();
    }
}
