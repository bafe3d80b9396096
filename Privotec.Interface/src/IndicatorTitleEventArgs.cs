/*
 * Chart event argument for a main-chart title bar operation. It carries the operation type, a list
 * of MainTitleChartEventArgs segments, the indicator name, three flags for the kind of indicator,
 * and three flags for the setting, visibility and close icons. Every property is get-only and is
 * set once in the constructor. The list is stored as given, so later changes the caller makes to
 * it show through here.
 */
using Drawing.Abstraction.Interface;
using Privotec.Api.Quotes;
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 主图标题栏事件消息
    /// </summary>
    public class IndicatorTitleEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Parameters map one-to-one to properties in order, except that isCloseIconVisible is
        /// stored as IsCloseIconEnable; the seven bools are passed by position, so two swapped
        /// flags still compile.
        /// </summary>
        public IndicatorTitleEventArgs(TitleOperationType operationType, List<MainTitleChartEventArgs> mainTitleArgs, string indicatorName, bool isSystemIndicator, bool isPythonIndicator, bool isMyLanguageIndicator, bool isSettingIconEnable, bool visibleIconEnable, bool isCloseIconVisible)
        {
            OperationType = operationType;
            MainTitleArgs = mainTitleArgs;
            this.IndicatorName = indicatorName;
            this.IsSystemIndicator = isSystemIndicator;
            this.IsPythonIndicator = isPythonIndicator;
            this.IsMyLanguageIndicator = isMyLanguageIndicator;
            this.IsSettingIconEnable = isSettingIconEnable;
            this.VisibleIconEnable = visibleIconEnable;
            this.IsCloseIconEnable = isCloseIconVisible;
        }
        /// <summary>
        /// 操作类型
        /// </summary>
        public TitleOperationType OperationType { get; }

        /// <summary>
        /// 标题数据
        /// </summary>
        public List<MainTitleChartEventArgs> MainTitleArgs { get; }
        /// <summary>
        /// 是否是python指标
        /// </summary>
        public bool IsPythonIndicator { get; }
        /// <summary>
        /// 是否是系统指标
        /// </summary>
        public bool IsSystemIndicator { get; }
        /// <summary>
        ///是否是自定义语言指标 
        /// </summary>
        public bool IsMyLanguageIndicator { get; }
        /// <summary>
        /// 指标名称
        /// </summary>
        public string IndicatorName { get; }
        /// <summary>
        /// 是否设置按钮可见（设置按钮）
        /// </summary>
        public bool IsSettingIconEnable { get; }
        /// <summary>
        /// 是否可见（指标可见按钮）
        /// </summary>
        public bool VisibleIconEnable { get; }
        /// <summary>
        /// 是否可删除（删除按钮）
        /// </summary>
        public bool IsCloseIconEnable { get; }
    }
}
