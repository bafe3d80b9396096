using Flight.Base;
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 板块股票改变的接口
    /// </summary>
    public interface IBlockStockChangeSetable
    {
        /// <summary>
        /// code是否在板块里面
        /// </summary>
        /// <param name="blockid"></param>
        /// <param name="security"></param>
        /// <returns></returns>
        bool IsInBlock(Core.Block blockid, Core.Security security);

        /// <summary>
        /// 增加自选股
        /// </summary>
        /// <param name="blockid">要增加到的板块的id</param>
        /// <param name="codes">增加的股票列表</param>
        /// <returns>是否成功</returns>
        bool AddSecurityToBlock(Core.Block blockid, List<Core.Security> codes);

        /// <summary>
        /// 删除自选股
        /// </summary>
        /// <param name="blockid">板块</param>
        /// <param name="codes">要删除的股票列表</param>
        /// <returns>删除成功</returns>
        bool DelBlock(Core.Block blockid, List<Core.Security> codes);

    }

    /// <summary>
    /// 可进行预值板块股票操作的属性
    /// </summary>
    public interface IBlockStockSetable
    {
        /// <summary>
        /// Block membership changes go through this manager.
        /// </summary>
        IBlockStockChangeSetable BlockManager { get; set; }
    }
}
