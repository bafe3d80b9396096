using System.Collections.Generic;
using System.Windows;
using Privotec.Core.Protocols;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格接口
    /// </summary>
    public interface ISecurityGrid
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        string DisplayName { get; set; }

        //
        // 摘要:
        //     当前选中要显示行情的证券合约
        List<Security> DisplayedSecurities { get; set; }

        //
        // 摘要:
        //     关联区域下本地商品列表（只用于Enable的商品，如重线模块如果不需要实时刷新的商品行情，则不会添加影射的商品对象在此集合中）。
        List<Security> LocalSecurities { get; }

        //
        // 摘要:
        //     用于保障获取最远的当前区域外商品集合
        void OutSetLocalSecurities(List<Security> securities);

        //
        // 摘要:
        //     板块对象
        Block GridBlock { get; set; }

        //
        // 摘要:
        //     关联区域下市场列表
        List<Market> LocalMarkets { get; set; }

        //
        // 摘要:
        //     处理键盘精灵相应的逻辑，滚动、锁定
        void DealLocation(KeyboardElfResultCastArgs args);

        //
        // 摘要:
        //     注册功能组件
        void RegisterFunction(IPaintGridFunction value);

        //
        // 摘要:
        //     停止推送的逻辑 有状态性
        void PushStop();

        //
        // 摘要:
        //     前往行情主页面
        void GotoQuotationPage();

        //
        // 摘要:
        //     板块请求商品列表 有状态性
        void RequestBlockSecurities(Block block);

        #region 多屏
        //
        // 摘要:
        //     窗口id
        string WindowId { get; set; }

        /// <summary>
        /// Column the grid sorts by now.
        /// </summary>
        Field SortField { get; }


        /// <summary>
        /// macd等榜；部分在首页直接请求其它类型数据
        /// 先默认为SummaryV3类型
        /// </summary>
        RealtimeReplyData ExtraRealtimeData
        {
            get; set;
        }

        /// <summary>
        /// Indexes of the filter tags now active.
        /// </summary>
        HashSet<int> CurrentFilterTagIndexSet
        {
            get;
            set;
        }

        #endregion


        /// <summary>
        /// 设置表格是否需要以小窗模式加载功能组件
        /// </summary>
        /// <param name="isChecked"></param>
        void SetSmallWindowMiniPattern(bool isChecked);


        /// <summary>
        /// Clicking a header in this set does not sort.
        /// </summary>
        HashSet<Field> ForbidSortFields
        {
            get;
            set;
        }
    }
}
