/*
 * Gathers the indicator state that a chart group exchanges with its host. This covers the full and
 * opened indicator key sets, the selected main indicator, deputy chart proportions, and the
 * shortcut key lists for candle and trend main and vice charts. Several display switches are
 * write-only, so the host pushes them in but cannot read them back through this contract.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface IIndictorKeysSettable
    {
        /// <summary>
        /// Both key collections are sets, so each key appears at most once in each. Nothing in this
        /// contract makes the opened set a subset of the full set.
        /// </summary>
        HashSet<string> AllIndicatorKeys
        {
            get;
            set;
        }
        HashSet<string> OpenedIndicatorKeys
        {
            get;
            set;
        }

        /// <summary>
        /// 当前选择的主指标名称
        /// </summary>
        string SelectIndicatorName
        {
            get;
            set;
        }

        /// <summary>
        /// 至少显示一条副指标
        /// </summary>
        bool IsShowLeastOneViceIndicator
        {
            get;
            set;
        }

        /// <summary>
        /// 记录用户调整的副图比例
        /// </summary>
        Dictionary<string, double> ProportionRecordDic
        {
            get;
            set;
        }

        /// <summary>
        /// 图例遮挡的比例，单位%
        /// </summary>
        string SelectIndicatorSize
        {
            get;
            set;
        }

        /// <summary>
        /// 主指标图表标题栏菜单下的键盘精灵快捷键可见属性，用以存储图表标题栏标识的key跟此属性值，在各个组件里面进行初始化
        /// </summary>
        Dictionary<string, string> CandleMainIndicatorVisibleDic
        {
            get;
            set;
        }

        /// <summary>
        /// K线类型，主指标图表标题栏菜单下的键盘精灵快捷键列表
        /// </summary>
        List<string> CandleMainShortCutKeyIndicatorList
        {
            get;
            set;
        }

        /// <summary>
        /// K线类型，副指标图表标题栏菜单下的键盘精灵快捷键列表
        /// </summary>
        List<string> CandleViceShortCutKeyIndicatorList
        {
            get;
            set;
        }

        /// <summary>
        /// 分时类型，主指标图表标题栏菜单下的键盘精灵快捷键列表
        /// </summary>
        List<string> TrendMainShortCutKeyIndicatorList
        {
            get;
            set;
        }

        /// <summary>
        /// 分时类型，副指标图表标题栏菜单下的键盘精灵快捷键列表
        /// </summary>
        List<string> TrendViceShortCutKeyIndicatorList
        {
            get;
            set;
        }

        /// <summary>
        /// The two flags arrive in one call, so the implementer gets the default visibility and the
        /// chart-settings choice together.
        /// </summary>
        void OuterSetIndicatorPanelVisible(bool defaultVisible, bool isShowIndicatorPanelByChartSet);

        /// <summary>
        /// 是否显示指标面板
        /// </summary>
        bool IsEnableIndicatorTitlePanel
        {
            set;
        }

        /// <summary>
        /// This switch and the IsShow and IsLoadIndicatorsBySecurity switches after it have setters
        /// only, so a caller cannot read their current values back. IsLoadFunctionsBySecurity and
        /// IsLoadIndicatorPropBySecurity below can also be read.
        /// </summary>
        bool IsShowIndicatorExpandBtn
        {
            set;
        }
        bool IsShowIndicatorListBtn
        {
            set;
        }
        bool IsShowIndicatorSetBtn
        {
            set;
        }
        bool IsShowIndicatorCloseBtn
        {
            set;
        }
        bool IsShowIndicatorManage
        {
            set;
        }
        bool IsLoadIndicatorsBySecurity
        {
            set;
        }
        /// <summary>
        /// 是否要根据商品属性加载指标菜单
        /// </summary>
        bool IsLoadFunctionsBySecurity
        {
            get;
            set;
        }
        /// <summary>
        /// 是否要根据商品属性加载指标属性
        /// </summary>
        bool IsLoadIndicatorPropBySecurity
        {
            get;
            set;
        }

        void RecordOriDeputyChartSize();
        /// <summary>
        /// Returns a HashSet, so each shown indicator key is listed once. This contract does not
        /// tie the result to OpenedIndicatorKeys.
        /// </summary>
        HashSet<string> GetShowIndicators();
        void RefreshIndicators();
    }
}
