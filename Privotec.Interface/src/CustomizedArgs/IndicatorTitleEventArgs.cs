/*
 * Chart event arguments for an indicator title: the operation, the name and value entries shown in
 * the title, the indicator's identity and kind, and which title buttons are enabled. Every
 * property except CommodityDataSource is get-only and fixed by the constructor.
 */
using System.Collections.Generic;

namespace Privotec.Interface.CustomizedArgs
{
    public class IndicatorTitleEventArgs : ChartEventArgs
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public TitleOperationType OperationType { get; }

        /// <summary>
        /// 指标参数名和数值列表
        /// </summary>
        public List<MainTitleChartEventArgs> MainTitleArgs { get; }

        /// <summary>
        /// 是否为python指标
        /// </summary>
        public bool IsPythonIndicator { get; }

        /// <summary>
        /// 是否为系统指标
        /// </summary>
        public bool IsSystemIndicator { get; }

        /// <summary>
        /// 是否是曲线编辑器指标
        /// </summary>
        public bool IsMyLanguageIndicator { get; }

        /// <summary>
        /// 指标名称
        /// </summary>
        public string IndicatorName { get; }

        /// <summary>
        /// 指标ID
        /// </summary>
        public string IndicatorId { get; }

        /// <summary>
        /// 设置按钮是否可用
        /// </summary>
        public bool IsSettingIconEnable { get; }

        /// <summary>
        /// 隐藏按钮是否可用
        /// </summary>
        public bool VisibleIconEnable { get; }

        /// <summary>
        /// 删除按钮是否可用
        /// </summary>
        public bool IsCloseIconEnable { get; }

        /// <summary>
        /// 切换按钮是否可见
        /// </summary>
        public bool IsChangeIconEnable { get; }

        /// <summary>
        /// 选股是否可用
        /// </summary>
        public bool IsStrategyIconEnable { get; }

        /// <summary>
        /// python指标数据源类型
        /// </summary>
        public string CommodityDataSource { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public IndicatorTitleEventArgs(TitleOperationType operationType,
            List<MainTitleChartEventArgs> mainTitleArgs,
            string indicatorName,
            string indicatorId,
            bool isSystemIndicator,
            bool isPythonIndicator,
            bool isMyLanguageIndicator,
            bool isSettingIconEnable,
            bool visibleIconEnable,
            bool isCloseIconVisible,
            bool isChangeIconVisible,
            bool isStrategyIconVisible)
        {
            // The twelve arguments are positional, and the three kind flags come in the order
            // system, python, then mylanguage. Because most of them are booleans, a swapped pair
            // still compiles.
            OperationType = operationType;
            // The list is stored by reference, so later changes the sender makes to it show up
            // here.
            MainTitleArgs = mainTitleArgs;
            IndicatorName = indicatorName;
            IndicatorId = indicatorId;
            IsSystemIndicator = isSystemIndicator;
            IsPythonIndicator = isPythonIndicator;
            IsMyLanguageIndicator = isMyLanguageIndicator;
            IsSettingIconEnable = isSettingIconEnable;
            VisibleIconEnable = visibleIconEnable;
            // Three parameters named Visible fill properties named Enable: isCloseIconVisible,
            // isChangeIconVisible and isStrategyIconVisible go to IsCloseIconEnable,
            // IsChangeIconEnable and IsStrategyIconEnable.
            IsCloseIconEnable = isCloseIconVisible;
            IsChangeIconEnable = isChangeIconVisible;
            IsStrategyIconEnable = isStrategyIconVisible;
        }
    }
}
