/*
 * Defines an ordered list of SecurityDto entries. Callers can query it asynchronously, add, remove
 * or check entries, and move groups of entries before or after another entry or to either end.
 * Changes are pushed through SelfStockChanged. GetIsSelfStockChanged lets callers poll whether any
 * change succeeded. MarkChanged is a separate event with no arguments, paired by name with
 * NotifyMarkChanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

namespace Privotec.Interface.Rpc
{
    public interface ISelfStockRpcService
    {

        /// <summary>
        /// 查询本地和营业厅的自选股
        /// </summary>
        /// <returns></returns>
        Task<List<SecurityDto>> Query();

        /// <summary>
        /// The position flag is optional and defaults to true.
        /// </summary>
        void Add(SecurityDto security, bool add_to_begin = true);

        /// <summary>
        /// Takes the same optional flag as Add, applied to the whole list.
        /// </summary>
        void AddRange(List<SecurityDto> securities, bool add_to_begin = true);
        void Remove(SecurityDto security);
        void RemoveRange(List<SecurityDto> securities);
        bool Contains(SecurityDto security);
        /// <summary>
        /// 修改自选股顺序
        /// </summary>
        /// <param name="new_position_security"></param>
        /// <param name="to_be_moved_securities"></param>
        void MoveSecuritiesBefore(SecurityDto new_position_security, List<SecurityDto> to_be_moved_securities);
        /// <summary>
        /// 修改自选股顺序
        /// </summary>
        /// <param name="new_position_security"></param>
        /// <param name="to_be_moved_securities"></param>
        void MoveSecuritiesAfter(SecurityDto new_position_security, List<SecurityDto> to_be_moved_securities);
        /// <summary>
        /// 修改自选股顺序
        /// </summary>
        /// <param name="to_be_moved_securities"></param>
        void MoveSecuritiesToEnd(List<SecurityDto> to_be_moved_securities);
        /// <summary>
        /// 修改自选股顺序
        /// </summary>
        /// <param name="to_be_moved_securities"></param>
        void MoveSecuritiesToBegin(List<SecurityDto> to_be_moved_securities);

        /// <summary>
        /// 自选股是否做过修改（成功对自选股做出修改时返回 true）
        /// </summary>
        /// <returns></returns>
        bool GetIsSelfStockChanged();

        event System.Action<SelfStockChangedEventArgsDto> SelfStockChanged;

        /// <summary>
        /// Unlike SelfStockChanged, this event carries no payload, so handlers must read the
        /// current state themselves.
        /// </summary>
        event System.Action MarkChanged;

        void NotifyMarkChanged();

    }
}
