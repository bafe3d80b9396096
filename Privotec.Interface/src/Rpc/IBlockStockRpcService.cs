using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Local watchlist blocks and their securities, kept in sync with the cloud by download and
    /// upload.
    /// </summary>
    public interface IBlockStockRpcService
    {
        /// <summary>
        /// Raised when the block list itself changes; BlockSecuritiesChanged carries the id of the
        /// block whose securities changed.
        /// </summary>
        event System.Action BlockListChanged;
        event System.Action<int> BlockSecuritiesChanged;

        /// <summary>
        /// 加载全部板块
        /// </summary>
        /// <returns></returns>
        List<BlockStockSubItemDto> GetBlockList();

        /// <summary>
        /// 获取板块列表
        /// </summary>
        /// <returns></returns>
        List<BlockStockSubItemDto> GetStrategyBlockList();

        /// <summary>
        /// 获取板块是否存在
        /// </summary>
        /// <returns></returns>
        bool IsBlockExists(int id);

        /// <summary>
        /// Returns an int rather than bool, so callers get a value for the matched name, not just
        /// presence.
        /// </summary>
        int IsBlockExistsByName(string name);

        /// <summary>
        /// 根据Id获取策略板块名称
        /// </summary>
        /// <returns></returns>
        string GetStrategyBlockNameById(int id);

        /// <summary>
        /// 获取非默认板块数量
        /// </summary>
        /// <returns></returns>
        int GetUnSystemBlockCount();

        /// <summary>
        /// 获取板块中的成分股
        /// </summary>
        /// <returns></returns>
        List<SecurityDto> GetBlockSecurities(int id);

        /// <summary>
        /// 板块新增
        /// </summary>
        /// <returns></returns>
        void AddBlock(string name, int id);

        /// <summary>
        /// 新建指数板块
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <param name="xn"></param>
        void AddIwencaiBlock(string name, int id, string xn);

        /// <summary>
        /// 板块删除
        /// </summary>
        /// <returns></returns>
        void RemoveBlock(int id);

        /// <summary>
        /// 板块修改
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        void UpdateNameToBlock(int id, string name);

        /// <summary>
        /// 指数修改xn
        /// </summary>
        /// <param name="id"></param>
        /// <param name="xn"></param>
        void UpdateIwencaiBlockXn(int id, string xn);

        /// <summary>
        /// 板块排序
        /// </summary>
        /// <returns></returns>
        void SortBlockList(List<int> ids);

        /// <summary>
        /// 板块添加成分股
        /// </summary>
        /// <param name="id"></param>
        /// <param name="securities"></param>
        void AddSecuritiesToBlock(int id, List<SecurityDto> securities);

        /// <summary>
        /// 板块删除成分股
        /// </summary>
        /// <returns></returns>
        void DelSecuritiesToBlock(int id, List<SecurityDto> securities);

        /// <summary>
        /// 成分股
        /// </summary>
        /// <returns></returns>
        void UpdateSecuritiesToBlock(int id, List<SecurityDto> securities);

        /// <summary>
        /// Moves the given securities to the top or bottom of block id's ordering.
        /// </summary>
        void ChangeSecuritiesToTop(int id, List<SecurityDto> securities);

        void ChangeSecuritiesToDown(int id, List<SecurityDto> securities);

        /// <summary>
        /// Reorders within block id relative to target; target and moveSecurity are both expected
        /// to be in that block.
        /// </summary>
        void MoveSecurityAfter(int id, SecurityDto target, SecurityDto moveSecurity);

        void MoveSecurityBefore(int id, SecurityDto target, SecurityDto moveSecurity);

        /// <summary>
        /// 下拉同步
        /// </summary>
        /// <returns></returns>
        Task DownloadRequest();

        /// <summary>
        /// 上传同步
        /// </summary>
        /// <returns></returns>
        Task UploadRequestCloud();


        /// <summary>
        /// 推送通知通知板块更新
        /// </summary>
        /// <returns></returns>
        Task NotifyUpdate(int notifyVersion);


        /// <summary>
        /// 检查是否板块已经改变
        /// </summary>
        bool CheckIsChanged();

        /// <summary>
        /// Tells the caller whether the last sync failed on the network rather than on data.
        /// </summary>
        bool IsNetError();

        string GetBlockXn(int id);

        /// <summary>
        /// Builds a new block using ids from startId upward.
        /// </summary>
        BlockDto GetNewBlock(int startId);

        BlockDto GetDefaultBlock(int id);

        /// <summary>
        /// Checks whether the block's id is in the range used for watchlist blocks.
        /// </summary>
        bool IsBlockStockId(BlockDto block);
    }
}
