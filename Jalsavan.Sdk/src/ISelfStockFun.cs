using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The user's own watchlist: ordered add, move and remove, plus cloud sync.
    /// </summary>
    public interface ISelfStockFun
    {
        /// <summary>
        /// Syncs the list with the cloud at once.
        /// </summary>
        Task SyncNow();

        Task<List<Security>> Query();

        /// <summary>
        /// 获取自选股股票
        /// </summary>
        List<Security> SelfSecuities { get; }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="security"></param>
        /// <param name="add_to_begin">true:插入第一行 false:添加到最后</param>
        void Add(Security security, bool add_to_begin = true);

        /// <summary>
        /// 添加一组证券
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="AddRange">true:添加 false:插入</param>

        void AddRange(IEnumerable<Security> securities, bool AddRange = true);

        /// <summary>
        /// Removes one security from the watchlist.
        /// </summary>
        void Remove(Security security);

        /// <summary>
        /// 移除一组证券
        /// </summary>
        /// <param name="list"></param>
        void RemoveRange(IEnumerable<Security> list);

        bool Contains(Security security);

        /// <summary>
        /// 将传入证券列表,移动到指定证券前面
        /// </summary>
        /// <param name="new_position_security">证券列表的排列位置目标证券</param>
        /// <param name="to_be_moved_securities">所有证券列表</param>
        void MoveSecuritiesBefore(Security new_position_security, IEnumerable<Security> to_be_moved_securities);

        /// <summary>
        /// 将传入证券列表,移动到指定证券后面
        /// </summary>
        /// <param name="new_position_security">证券列表的排列位置目标证券</param>
        /// <param name="to_be_moved_securities">所有证券列表</param>
        void MoveSecuritiesAfter(Security new_position_security, IEnumerable<Security> to_be_moved_securities);

        /// <summary>
        /// 将传入证券列表,移动到末尾
        /// </summary>
        /// <param name="to_be_moved_securities">所有证券列表</param>
        void MoveSecuritiesToEnd(IEnumerable<Security> to_be_moved_securities);

        /// <summary>
        /// 将传入证券列表,移动到头部
        /// </summary>
        /// <param name="to_be_moved_securities">所有证券列表</param>
        void MoveSecuritiesToBegin(IEnumerable<Security> to_be_moved_securities);

        /// <summary>
        /// True when the list has been changed since it was last synced.
        /// </summary>
        bool IsSelfStockChanged { get; }

        /// <summary>
        /// 添加/移动自选股完成后触发的事件
        /// </summary>
        event SelfStockChangedEventHandler SelfStockChanged;

        /// <summary>
        /// 标记已修改事件
        /// </summary>
        event System.Action MarkChanged;

        /// <summary>
        /// 触发MarkChanged事件
        /// </summary>
        void NotifyMarkChanged();
    }
}
