/*
 * Operations sent to a chart title area. Besides adding, removing and replacing entries, it
 * carries signals for settings windows, visibility, indicator state, commodity index data and
 * strategy names. The comments on Update and Replace describe how those two differ in effect.
 */
namespace Privotec.Interface
{
    public enum TitleOperationType
    {
        Clear,
        Add,
        Remove,
        Replace,//替换内容，不改变其在panel中的顺序
        Update,//如果内部内容不改变则刷新，否则执行替换，增加后序传递true或false是否强制压栈
        OpenSetting,//配置指标代表配置窗口打开或关闭
        VisibleClick,//条件单指标
        RefreshIndicatorsState, //图表右侧指标重新判断显隐
        RiseFallInfoVisible,//是否显示RiseFallInfo
        NotityCommodityDataSourceChanged,  //商品指数数据源改变时通知，主要为了遍历所有交易数据Grid中的显示字段重新设置数据
        CommodityDataRefresh,     //商品指数刷新标题栏
        StrategyRun, // 策略名称
    }
}
