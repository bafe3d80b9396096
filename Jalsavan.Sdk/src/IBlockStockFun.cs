using System.Threading.Tasks;
using Privotec.Core;
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Block (sector) lists and the securities in each, with cloud upload, download and local save.
    /// Methods address a block by its int id.
    /// </summary>
    public interface IBlockStockFun
    {
        /// <summary>
        /// 板块更新事件
        /// </summary>
        event System.Action BlockListChanged;

        /// <summary>
        ///  板块对应的证券更新事件
        /// </summary>
        event System.Action<int> BlockSecuritiesChanged;

        /// <summary>
        /// 将传入证券列表,置顶
        /// </summary>
        /// <param name="id">股票版块</param>
        /// <param name="securities">所有证券列表</param>
        void ChangeSecuritiesToTop(int id, List<Security> securities);

        /// <summary>
        /// 将传入证券列表,置底
        /// </summary>
        /// <param name="id">股票版块</param>
        /// <param name="securities">所有证券列表</param>
        void ChangeSecuritiesToDown(int id, List<Security> securities);

        /// <summary>
        /// 将传入的证券移动到指定证券之后
        /// </summary>
        /// <param name="id">板块</param>
        /// <param name="target">指定位置</param>
        /// <param name="moveSecurity">移动的位置</param>
        void MoveSecurityAfter(int id, Security target, Security moveSecurity);

        /// <summary>
        /// 将传入的证券移动到指定的证券前面
        /// </summary>
        /// <param name="id">板块</param>
        /// <param name="target">指定位置</param>
        /// <param name="moveSecurity">移动的位置</param>
        void MoveSecurityBefore(int id, Security target, Security moveSecurity);

        /// <summary>
        /// 删除证券到指定的板块
        /// </summary>
        /// <param name="id">板块id</param>
        /// <param name="securities">所有证券列表</param>
        void DelSecuritiesToBlock(int id, List<Security> securities);

        /// <summary>
        /// 获取板块下级板块的证券
        /// </summary>
        /// <param name="id">板块id</param>
        List<Security> GetBlockSecurities(int id);

        /// <summary>
        /// 检查板块是否存在
        /// </summary>
        /// <param name="id">板块id</param>
        /// <returns></returns>
        bool IsBlockExsis(int id);

        /// <summary>
        /// 获取板块列表
        /// </summary>
        List<BlockStockSubItem> Getblocklist();

        /// <summary>
        /// 获取非系统板块的数量
        /// </summary>
        /// <returns></returns>
        int GetUnSystemBlockCount();

        /// <summary>
        /// 将证券添加到指定的板块
        /// </summary>
        /// <param name="id">板块id</param>
        /// <param name="securities">指定的证券列表</param>
        void AddSecuritiesToBlock(int id, List<Security> securities);

        /// <summary>
        /// Starts the service; pair it with Stop.
        /// </summary>
        Task Start();

        void Stop();

        void AddBlock(string name, int id);

        string GetBlockXn(int id);

        /// <summary>
        /// Adds a block whose contents are defined by the Xn string, which GetBlockXn and
        /// UpdateIwencaiBlockXn read and replace.
        /// </summary>
        void AddIwencaiBlock(string name, int id, string Xn);

        /// <summary>
        /// 检查是否更改
        /// </summary>
        /// <returns></returns>
        bool CheckIsChanged();

        /// <summary>
        /// Pushes local block changes to the cloud. DownloadRequest pulls them back.
        /// </summary>
        Task UploadRequestCloud();

        Task DownloadRequest();

        /// <summary>
        /// Handles a change notice that carries the server version.
        /// </summary>
        Task NotifyUpdate(int nofify_version);

        bool IsNetError();

        void RemoveBlock(int id);

        /// <summary>
        /// Reorders blocks to follow the order of the given ids.
        /// </summary>
        void SortBlockList(List<int> ids);

        void UpdateSecuriesToBlock(int id, List<Security> securities);

        void UpdateIwencaiBlockXn(int id, string Xn);

        void UpdateNameToBlock(int id, string name);

        void SaveDoc();

        /// <summary>
        /// Creates a new block, with StartId as the starting point for its id.
        /// </summary>
        Block GetNewBlock(int StartId);

        bool isBlockStockId(Block block);

         Block GetDefaultBlock(int id);
    }
}
