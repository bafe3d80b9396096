using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Interface.Rpc;

namespace Product.FuturePro
{
    /// <summary>
    /// Block lists in a window process: the data process's IBlockStockRpcService keeps them; the
    /// block list is cached here until the data process says it changed.
    /// </summary>
    public class BpBlockStockFunHandler : IBlockStockFun
    {
        private readonly IBlockStockRpcService _remote = DataProcessService.Get<IBlockStockRpcService>();

        private List<BlockStockSubItem> _blockList;

        public BpBlockStockFunHandler()
        {
            // The cache is cleared before the event is raised, so handlers that call Getblocklist
            // get the new list from the data process.
            _remote.BlockListChanged += () =>
            {
                _blockList = null;
                BlockListChanged?.Invoke();
            };
            // A change to a block's securities leaves the cached block list as it is.
            _remote.BlockSecuritiesChanged += id => BlockSecuritiesChanged?.Invoke(id);
        }

        public event Action BlockListChanged;

        public event Action<int> BlockSecuritiesChanged;

        public void ChangeSecuritiesToTop(int id, List<Security> securities) => _remote.ChangeSecuritiesToTop(id, ToDtos(securities));
        public void ChangeSecuritiesToDown(int id, List<Security> securities) => _remote.ChangeSecuritiesToDown(id, ToDtos(securities));
        public void MoveSecurityAfter(int id, Security target, Security moveSecurity) => _remote.MoveSecurityAfter(id, target.ToDto(), moveSecurity.ToDto());
        public void MoveSecurityBefore(int id, Security target, Security moveSecurity) => _remote.MoveSecurityBefore(id, target.ToDto(), moveSecurity.ToDto());
        public void DelSecuritiesToBlock(int id, List<Security> securities) => _remote.DelSecuritiesToBlock(id, ToDtos(securities));
        /// <summary>
        /// A null reply gives an empty list.
        /// </summary>
        public List<Security> GetBlockSecurities(int id) => (_remote.GetBlockSecurities(id) ?? new List<SecurityDto>()).Select(s => s.ToModel()).ToList();
        public bool IsBlockExsis(int id) => _remote.IsBlockExists(id);

        public List<BlockStockSubItem> Getblocklist() =>
            _blockList ??= (_remote.GetBlockList() ?? new List<BlockStockSubItemDto>()).Select(b => b.ToModel()).Where(b => b != null).ToList();

        public int GetUnSystemBlockCount() => _remote.GetUnSystemBlockCount();
        public void AddSecuritiesToBlock(int id, List<Security> securities) => _remote.AddSecuritiesToBlock(id, ToDtos(securities));

        /// <summary>The data process starts the block lists; here only the cache is filled.</summary>
        public Task Start() => Task.Run(() => Getblocklist());

        /// <summary>
        /// Only the cache is cleared. The handlers on the data process's events stay attached.
        /// </summary>
        public void Stop() => _blockList = null;

        public void AddBlock(string name, int id) => _remote.AddBlock(name, id);
        public string GetBlockXn(int id) => _remote.GetBlockXn(id);
        public void AddIwencaiBlock(string name, int id, string Xn) => _remote.AddIwencaiBlock(name, id, Xn);
        public bool CheckIsChanged() => _remote.CheckIsChanged();
        public Task UploadRequestCloud() => _remote.UploadRequestCloud();
        public Task DownloadRequest() => _remote.DownloadRequest();
        public Task NotifyUpdate(int nofify_version) => _remote.NotifyUpdate(nofify_version);
        public bool IsNetError() => _remote.IsNetError();
        public void RemoveBlock(int id) => _remote.RemoveBlock(id);
        public void SortBlockList(List<int> ids) => _remote.SortBlockList(ids);
        public void UpdateSecuriesToBlock(int id, List<Security> securities) => _remote.UpdateSecuritiesToBlock(id, ToDtos(securities));
        public void UpdateIwencaiBlockXn(int id, string Xn) => _remote.UpdateIwencaiBlockXn(id, Xn);
        public void UpdateNameToBlock(int id, string name) => _remote.UpdateNameToBlock(id, name);

        /// <summary>The data process saves the block lists with each change.</summary>
        public void SaveDoc()
        {
        }

        public Block GetNewBlock(int StartId) => _remote.GetNewBlock(StartId).ToModel();
        public bool isBlockStockId(Block block) => _remote.IsBlockStockId(block.ToDto());
        public Block GetDefaultBlock(int id) => _remote.GetDefaultBlock(id).ToModel();

        /// <summary>
        /// A null list is sent as an empty one.
        /// </summary>
        private static List<SecurityDto> ToDtos(IEnumerable<Security> securities) => (securities ?? Enumerable.Empty<Security>()).Select(s => s.ToDto()).ToList();
    }
}
