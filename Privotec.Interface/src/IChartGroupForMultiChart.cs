using System;
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// ChartGroup对于“多股同列”和“多周期同列”的接口
    /// </summary>
    public interface IChartGroupForMultiChart
    {
        /// <summary>
        /// 显示普通分时标题
        /// </summary>
        bool ShowSimpleTrendTitle { set; }

        /// <summary>
        /// 显示普通K线标题
        /// </summary>
        bool ShowSimpleCandleTitle { set; }

        /// <summary>
        /// 显示涨跌幅相关信息
        /// </summary>
        bool ShowRiseFallInfo { set; }

        /// <summary>
        /// 是否显示主图指标[初始加载的时候不显示，滚到可见区域再显示]
        /// </summary>
        bool ShowMainIndicatorInfo { set; }

        /// <summary>
        /// 多股同列模式下是否需要重绘指标
        /// </summary>
        bool IsMultiStockPageNeedReloadIndicators { get; set; }

        /// <summary>
        /// 获取当前主图显示的指标
        /// </summary>
        /// <returns></returns>
        string GetSelectedMainDicator();

        /// <summary>
        /// 设置当前主图显示的指标
        /// </summary>
        /// <returns></returns>
        void SetSelectedMainDicator(string indicatorId);

        /// <summary>
        /// 设置主图指标
        /// </summary>
        /// <param name="indicatorId"></param>
        /// <param name="isSelected"></param>
        void SetMainIndicator(string indicatorId, bool isSelected);

        /// <summary>
        /// 设置副图指标
        /// </summary>
        /// <param name="indicatorId"></param>
        /// <param name="isSelected"></param>
        void SetDeputyIndicator(string indicatorId, bool isSelected);

        /// <summary>
        /// 根据指标容器 恢复所有的指标选中状态
        /// </summary>
        void RestoreAllIndicator(HashSet<string> allIndicators, HashSet<string> showIndicators);

        /// <summary>
        /// 设置唯一副图指标
        /// </summary>
        /// <param name="indicatorId"></param>
        void SetSingleDeputyDicator(string indicatorId);

        /// <summary>
        ///  副图展开展开指标
        /// </summary>
         string DeputyIndicatorExpandKey { get; set; }

        /// <summary>
        /// 主图指标的切换顺序
        /// </summary>
        string MainIndicatorOrder { get; set; }

        /// <summary>
        /// K线主图指标快捷键对应指标
        /// </summary>
        string CandleMainShortCutKeyIndicators { get; set; }

        /// <summary>
        /// K线副图指标快捷键对应指标
        /// </summary>
        string CandleViceShortCutKeyIndicators { get; set; }

        /// <summary>
        /// 趋势主图指标快捷键对应指标
        /// </summary>
        string TrendMainShortCutKeyIndicators { get; set; }

        /// <summary>
        /// 趋势副图指标快捷键对应指标
        /// </summary>
        string TrendViceShortCutKeyIndicators { get; set; }

        /// <summary>
        /// 设定标题的空白区域宽度
        /// </summary>
        /// <param name="emptyWidth"></param>
        /// <param name="isLeftEmpty">是否是左侧空白区,如果设置为false则设置右侧空白区域</param>
        void SetTitleEmptyWidth(double emptyWidth, bool isLeftEmpty);

        /// <summary>
        /// 鼠标事件是否不在绘制范围内
        /// </summary>
        bool IsOutPlotRange();

        /// <summary>
        /// 判断鼠标是否在y轴辅助列点击的事件响应
        /// </summary>
        bool IsInYAxisAreaClick(EventArgs e);

        /// <summary>
        /// 获取光标处的数据时间
        /// </summary>
        DateTime GetCrossDateTime();

        /// <summary>
        /// 获取当前时间的前一个时间
        /// </summary>
        /// <param name="dateTime">当前时间</param>
        DateTime GetPreDateTime(DateTime dateTime);

        /// <summary>
        /// Order used to cycle master chart indicators.
        /// </summary>
        List<string> GetMainIndicatorOrderList();

        /// <summary>
        /// 指标选择器管理管理类
        /// </summary>
        IIndicatorManage SelectorPopManage { get; set; }

        /// <summary>
        ///  单指标用如果是选择日期定位图表
        /// </summary>
        void MoveToDate(DateTime beginTime, DateTime endTime, Period sourcePeriod, DateTime tradeTime, bool candEqual, bool showLine = true);

        /// <summary>
        /// 是否允许光标的阴影显示
        /// </summary>
        /// <param name="enable"></param>
        void SetShadowEnable(bool enable);

        /// <summary>
        /// 隐藏十字线 
        /// </summary>
        void HideCrossLines();

        /// <summary>
        /// 重置图表
        /// </summary>
        void ResetChart();

        /// <summary>
        /// 放大图表
        /// </summary>
        void ZoomInChart();

        /// <summary>
        /// 缩小图表
        /// </summary>
        void ZoomOutChart();

        /// <summary>
        /// 展开默认指标
        /// </summary>
        void ExpandDefaultIndicator();
    }
}
