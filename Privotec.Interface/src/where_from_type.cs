using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface
{ 
	/// <summary>
	/// Members have no explicit values, so each one's number is its position counted from none as
	/// 0. Adding or reordering members shifts every later number.
	/// </summary>
	public enum where_from_type
	{
		/// <summary>
		/// 尚未传递
		/// </summary>
		none,
		/// <summary>
		/// 来自键盘
		/// </summary>
		is_from_keyboard,//1
		/// <summary>
		/// 来自块的光条联动
		/// </summary>
		is_from_blockSameCol,//2
		/// <summary>
		/// 来自列表
		/// </summary>
		is_from_list,//3
		/// <summary>
		/// 来自委托历史
		/// </summary>
		is_from_transaction_history,//4
		/// <summary>
		/// 来自相关页面，比如画线工具的相关按钮
		/// </summary>
		is_from_releted_page,//5
		/// <summary>
		/// 来自标题栏的点击
		/// </summary>
		is_from_title_bar_click,//6
		/// <summary>
		/// 来自状态栏的点击
		/// </summary>
		is_from_status_bar_click,//7
		/// <summary>
		/// 来自F3 F4
		/// </summary>
		is_form_F3_F4,//8        
		/// <summary>
		/// 行情没有做处理
		/// </summary>
		is_quotation_no_handled,//9
		/// <summary>
		/// 列表清空的时候做的处理，比如默认个数是6个，结果上证指数列表那边只有5个指数，那第6个的数据得清空
		/// </summary>
		is_list_Clear,//10
		is_from_multiStock,//11换股
		is_fraom_page,//12-隐逸
		is_from_belongs, //13-隐逸
		is_from_futures_outer_trade,//14期货外盘行情，特殊走定制的页面
		is_from_forward_looking,//15期货中的前瞻职能汇界面测试
		is_from_limitup_gene,//16涨停基因显示
		is_from_hotpage_search,//17涨停基因显示
		is_from_history_trend, //18 历史行情状态时切换股票时的标识
        /// <summary>
        /// Counting continues from is_from_history_trend (18), so this member is 19. Numbers
        /// written in comments here do not set values.
        /// </summary>
        is_from_web, // 20190829 来自分析平台 触发块显示切换
        IsFromStockSelfCode, // 20210226 来自个股自选池
        is_from_intelligence,
        IsFromFuturesWatchList,
        IsFromMultiStock,
        IsFromBothSelfCode,//港A

        /// <summary>
        /// Being last, this member has the highest value; new members added after it leave existing
        /// numbers unchanged.
        /// </summary>
        IsFromArbitrageSelfCode//20230118
    }
	public interface IindictorKeysSettable
    {
        /// <summary>
        /// Each panel holds its own indicator key sets. The interface puts no rule on how
        /// ShowIndicatorKeys relates to AllIndicatorKeys.
        /// </summary>
        HashSet<string> ShowIndicatorKeys { get; set; }

        /// <summary>
        /// 行情块最底下有被显示的副图
        /// </summary>
        bool IsShowLeastOneViceIndicator { get; set; }

        /// <summary>
        /// Maps a string key to a double that records a proportion.
        /// </summary>
        Dictionary<string, double> DicProportionRecord { get; set; }

        Dictionary<string, string> CandleMainIndicatorVisibleDic { get; set; }

        List<string> CandleMainShortCutKeyIndicatorList { get; set; }

        List<string> CandleViceShortCutKeyIndicatorList { get; set; }

        List<string> TrendMainShortCutKeyIndicatorList { get; set; }

        List<string> TrendViceShortCutKeyIndicatorList { get; set; }

        HashSet<string> AllIndicatorKeys { get; set; }

        /// <param name="defaultVisible"></param>
        /// <param name="isShowIndicatorPanelByChartSet"></param>
        void OuterSetIndicatorPanelVisible(bool defaultVisible, bool isShowIndicatorPanelByChartSet);

        /// <summary>
        /// 启用指标标题
        /// </summary>
        bool IsEnableIndicatorTitlePanel { set; }

        /// <summary>
        /// 取消基本指标行情区域显示箭头
        /// </summary>
        bool IsShowIndicatorExpandBtn { set; }

        /// <summary>
        /// 取消基本指标行情区域显示列表
        /// </summary>
        bool IsShowIndicatorListBtn { set; }

        /// <summary>
        /// 取消基本指标行情区域显示齿轮
        /// </summary>
        bool IsShowIndicatorSetBtn{ set; }

        /// <summary>
        /// 取消基本指标行情区域显示X
        /// </summary>
        bool IsShowIndicatorCloseBtn { set; }

        /// <summary>
        /// 取消基本指标行情区域显示齿轮
        /// </summary>
        bool IsShowIndicatorManage { set; }

        /// <summary>
        /// This property and the button flags above it are set-only, so callers can switch them but
        /// cannot read them back through this interface.
        /// </summary>
        bool IsLoadIndicatorsBySecurity { set; }

        bool IsLoadFunctionsBySecurity { get; set; }

        /// <summary>
        /// 记录原副图大小
        /// </summary>
        void RecordOriDeputyChartSize();
    }
}
