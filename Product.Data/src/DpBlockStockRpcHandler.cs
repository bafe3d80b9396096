/*
 * Exposes a block-and-securities store, fetched from the service locator, through an RPC-facing
 * interface, converting between model objects and DTOs at that boundary. The store's two change
 * events are re-raised unchanged through this class's own events, subscribed once in the
 * constructor. Blocks are split into two groups by their xn field: a null or empty xn marks an
 * ordinary block, and a non-empty one marks a strategy block. Most other members pass their
 * arguments straight to the store, converting each SecurityDto or BlockDto with ToModel and each
 * returned model with ToDto.
 */
using Privotec.Interface.Rpc;
using Jalsavan.Sdk;

namespace Product.Data;

public class DpBlockStockRpcHandler : IBlockStockRpcService
{
    /// <summary>
    /// Obtained once in the constructor, and every call goes through this single instance.
    /// </summary>
    private IBlockStockFun _blockStock;
    public event Action? BlockListChanged;
    public event Action<int>? BlockSecuritiesChanged;

    public DpBlockStockRpcHandler()
    {
        _blockStock = AppService.GetService<IBlockStockFun>();
        _blockStock.BlockListChanged += OnBlockListChanged;
        _blockStock.BlockSecuritiesChanged += OnBlockSecuritiesChanged;
    }

    /// <summary>
    /// Re-raises the store's event. The null-conditional call makes it do nothing when there are no
    /// subscribers.
    /// </summary>
    private void OnBlockListChanged()
    {
        BlockListChanged?.Invoke();
    }

    private void OnBlockSecuritiesChanged(int id)
    {
        BlockSecuritiesChanged?.Invoke(id);
    }

    public List<BlockStockSubItemDto> GetBlockList()
    {
        // Keeps blocks whose xn is null or empty, the exact complement of GetStrategyBlockList.
        // The first ToList materialises the filtered store list before the mapping to DTOs.
        return _blockStock.Getblocklist().Where(item => string.IsNullOrEmpty(item.xn)).ToList().Select(item => item.ToDto()).ToList();
    }

    public List<BlockStockSubItemDto> GetStrategyBlockList()
    {
        return _blockStock.Getblocklist().Where(item => !string.IsNullOrEmpty(item.xn)).ToList().Select(item => item.ToDto()).ToList();
    }

    public bool IsBlockExists(int id)
    {
        return _blockStock.IsBlockExsis(id);
    }

    /// <summary>
    /// Returns the Id of the first strategy block whose Name equals name exactly, using ordinal,
    /// case-sensitive string equality, or 0 when none matches. Ordinary blocks are never searched.
    /// </summary>
    public int IsBlockExistsByName(string name)
    {
        foreach (var b in GetStrategyBlockList())
        {
            if (b.Name == name)
                return b.Id;
        }

        return 0;
    }

    /// <summary>
    /// Searches strategy blocks only and compares the model's id and name fields directly, without
    /// DTO conversion. It returns an empty string when no strategy block has that id.
    /// </summary>
    public string GetStrategyBlockNameById(int id)
    {
        var blocks = _blockStock.Getblocklist().Where(item => !string.IsNullOrEmpty(item.xn)).ToList();
        foreach (var b in blocks)
        {
            if (b.id == id)
                return b.name;
        }

        return "";
    }

    public int GetUnSystemBlockCount()
    {
        return _blockStock.GetUnSystemBlockCount();
    }

    public List<SecurityDto> GetBlockSecurities(int id)
    {
        var securities = _blockStock.GetBlockSecurities(id);
        // When the store returns null, the null-conditional chain yields null, and the fallback
        // below turns that into an empty list.
        var list = securities?.Select(s => s.ToDto()).ToList();
        return list ?? new();
    }

    public void AddBlock(string name, int id)
    {
        _blockStock.AddBlock(name, id);
    }

    public void AddIwencaiBlock(string name, int id, string xn)
    {
        _blockStock.AddIwencaiBlock(name, id, xn);
    }

    public void RemoveBlock(int id)
    {
        _blockStock.RemoveBlock(id);
    }

    public void UpdateNameToBlock(int id, string name)
    {
        _blockStock.UpdateNameToBlock(id, name);
    }

    public void UpdateIwencaiBlockXn(int id, string xn)
    {
        _blockStock.UpdateIwencaiBlockXn(id, xn);
    }

    public void SortBlockList(List<int> ids)
    {
        _blockStock.SortBlockList(ids);
    }

    /// <summary>
    /// Each SecurityDto is converted with ToModel, and the whole list is then handed to the store
    /// in one call. The delete, update and reorder methods below follow the same pattern.
    /// </summary>
    public void AddSecuritiesToBlock(int id, List<SecurityDto> securities)
    {
        var list = securities.Select(s => s.ToModel()).ToList();
        _blockStock.AddSecuritiesToBlock(id, list);
    }

    public void DelSecuritiesToBlock(int id, List<SecurityDto> securities)
    {
        var list = securities.Select(s => s.ToModel()).ToList();
        _blockStock.DelSecuritiesToBlock(id, list);
    }

    public void UpdateSecuritiesToBlock(int id, List<SecurityDto> securities)
    {
        var list = securities.Select(s => s.ToModel()).ToList();
        _blockStock.UpdateSecuriesToBlock(id, list);
    }

    public void ChangeSecuritiesToTop(int id, List<SecurityDto> securities)
    {
        var list = securities.Select(s => s.ToModel()).ToList();
        _blockStock.ChangeSecuritiesToTop(id, list);
    }

    public void ChangeSecuritiesToDown(int id, List<SecurityDto> securities)
    {
        var list = securities.Select(s => s.ToModel()).ToList();
        _blockStock.ChangeSecuritiesToDown(id, list);
    }

    public void MoveSecurityAfter(int id, SecurityDto target, SecurityDto moveSecurity)
    {
        // Both the target and the moved security are converted before the call, and the store does
        // the relative placement.
        _blockStock.MoveSecurityAfter(id, target.ToModel(), moveSecurity.ToModel());
    }

    public void MoveSecurityBefore(int id, SecurityDto target, SecurityDto moveSecurity)
    {
        _blockStock.MoveSecurityBefore(id, target.ToModel(), moveSecurity.ToModel());
    }

    /// <summary>
    /// The Task comes straight from the store, so awaiting it observes the store's own completion
    /// and exceptions.
    /// </summary>
    public Task DownloadRequest()
    {
        return _blockStock.DownloadRequest();
    }

    public Task UploadRequestCloud()
    {
        return _blockStock.UploadRequestCloud();
    }

    public Task NotifyUpdate(int notifyVersion)
    {
        return _blockStock.NotifyUpdate(notifyVersion);
    }

    public bool CheckIsChanged()
    {
        return _blockStock.CheckIsChanged();
    }

    public bool IsNetError()
    {
        return _blockStock.IsNetError();
    }

    public string GetBlockXn(int id)
    {
        return _blockStock.GetBlockXn(id);
    }

    /// <summary>
    /// startId is passed through unchanged, and the store's model is converted to a BlockDto.
    /// </summary>
    public BlockDto GetNewBlock(int startId)
    {
        var blockModel = _blockStock.GetNewBlock(startId);
        return blockModel.ToDto();
    }

    public BlockDto GetDefaultBlock(int id)
    {
        var blockModel = _blockStock.GetDefaultBlock(id);
        return blockModel.ToDto();
    }

    public bool IsBlockStockId(BlockDto block)
    {
        // The check runs on the model converted from the DTO, so its result depends on which
        // fields ToModel carries over.
        var blockModel = block.ToModel();
        return _blockStock.isBlockStockId(blockModel);
    }
}
