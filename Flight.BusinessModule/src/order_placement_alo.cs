/*
 * Keeps one process-wide trade window view context that decides whether positions are shown merged
 * across product classes or for a single class, together with the filters and search strategy that
 * go with that choice. The constructor reads the MergeOrder setting and then calls SetMergedMode
 * or SetNormalMode. Both of those write the setting back, swap the product class filter and search
 * strategy, and raise ViewModeChanged. Callers filter positions in two stages, by product class
 * and then by variety. UpdateActiveProductClass and the variety selection methods change that
 * state later, and ActiveProductClassChangedEventArgs carries a class change to subscribers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Flight.Base;
using Privotec.Interface;
using Jalsavan.Sdk;

namespace Flight.BusinessModule;

/// <summary>
/// Argument holder for ActiveProductClassChanged event
/// </summary>
public class ActiveProductClassChangedEventArgs : EventArgs
{
    public ProductClass ProductClass { get; }
    public ProductClassChangeSource Source { get; }
    /// <summary>
    /// True only when the change came from the position panel; every other source reports false.
    /// </summary>
    public bool ShouldTriggerLinkage => Source == ProductClassChangeSource.PositionPanel;

    public ActiveProductClassChangedEventArgs(ProductClass productClass, ProductClassChangeSource source)
    {
        ProductClass = productClass;
        Source = source;
    }
}

/// <summary>
/// 交易窗口视图上下文管理器 - 单例模式
/// </summary>
public class TradeViewContext
{
    private static readonly object _lock = new();
    private static TradeViewContext _current;

    /// <summary>
    /// 当前上下文实例
    /// </summary>
    public static TradeViewContext Current
    {
        get
        {
            // The outer check skips the lock once an instance exists, and the inner ??= stops two
            // threads that both saw null from each building an instance.
            if (_current is null)
            {
                lock (_lock)
                {
                    _current ??= new TradeViewContext();
                }
            }

            return _current;
        }
    }

    #region 核心属性

    /// <summary>
    /// 当前视图模式
    /// </summary>
    public TradeViewMode ViewMode { get; private set; }

    /// <summary>
    /// 是否为Merge模式（读取配置）
    /// </summary>
    public bool IsMergedMode => AppService.ConfigAccessor
        .GetProperty<TradeSettings, bool>(s => s.Common.MergeOrder);

    /// <summary>
    /// 当前激活的产品类型（当前切换的产品标签）
    /// </summary>
    public ProductClass ActiveProductClass { get; private set; } = ProductClass.Stock;

    /// <summary>
    /// 当前选中持仓行的产品类型（单向绑定源，不影响 ActiveProductClass 和品种筛选）
    /// </summary>
    public ProductClass SelectedPositionClass { get; private set; } = ProductClass.Stock;

    /// <summary>
    /// 产品类型筛选器
    /// </summary>
    public IPositionFilter ProductClassFilter { get; private set; } = PassThroughFilter.Instance;

    /// <summary>
    /// Keys are the ProductClass descriptions plus "全部" for the merged filter, and
    /// GetPositionFilter looks filters up by these strings. A class without an entry here falls
    /// back to a Stock filter.
    /// </summary>
    public Dictionary<string, IPositionFilter> DicPositionFilter = new()
    {
        { "全部", new MergedPositionFilter() },
        { ProductClass.Stock.GetEnumDescription(), new SingleProductClassFilter(ProductClass.Stock) },
        { ProductClass.Futures.GetEnumDescription(), new SingleProductClassFilter(ProductClass.Futures) },
        { ProductClass.Options.GetEnumDescription(), new SingleProductClassFilter(ProductClass.Options) }
    };

    /// <summary>
    /// 品种筛选器
    /// </summary>
    public VarietyPositionFilter VarietyFilter { get; private set; }

    /// <summary>
    /// 搜索策略
    /// </summary>
    public IContractSearchStrategy SearchStrategy { get; private set; }

    #endregion

    #region 事件

    /// <summary>
    /// 视图模式变更事件（通知UI层刷新）
    /// </summary>
    public event Action<TradeViewMode> ViewModeChanged;

    /// <summary>
    /// 激活产品分类变更事件（通知UI层同步）
    /// </summary>
    public event Action<ActiveProductClassChangedEventArgs> ActiveProductClassChanged;

    #endregion

    #region 私有字段

    /// <summary>
    /// 已选中的品种名称列表（用于 UI 筛选）
    /// </summary>
    private readonly List<string> _selectedVarieties = [];

    /// <summary>
    /// 是否全选
    /// </summary>
    private bool _varietySelectAll = true;

    /// <summary>
    /// Until SetVarietySelector replaces it, this maps every position to an empty string.
    /// </summary>
    private Func<PositionInfo, string> _varietySelector = _ => string.Empty;

    #endregion

    #region 私有构造函数

    /// <summary>
    /// Field initializers run before this body, so VarietyFilter receives the default selector and
    /// SetMergedMode can already find the "全部" filter.
    /// </summary>
    private TradeViewContext()
    {
        // 初始化筛选器（默认空选择器，不筛选）
        VarietyFilter = new VarietyPositionFilter(_varietySelector);

        // 根据配置确定模式
        var mergeOrder = AppService.ConfigAccessor
            .GetProperty<TradeSettings, bool>(s => s.Common.MergeOrder);

        if (mergeOrder)
        {
            SetMergedMode();
        }
        else
        {
            // 非merge模式：根据主账户柜台类型确定默认产品类型
            var stockOptionTradeCallerManager = AppService.GetService<IStockOptionTradeCallerManagerService>();
            var account = stockOptionTradeCallerManager.GetMainBrokerAccount();
            // With no main broker account the constructor stops here. ProductClassFilter stays the
            // pass-through filter, SearchStrategy stays null, and ViewMode keeps its default
            // value.
            if (account is null)
            {
                return;
            }

            var counterType = account.GetCounterType();
            var defaultProductClass = counterType.GetDefaultProductClass();
            SetNormalMode(defaultProductClass);
        }
    }

    #endregion

    #region 筛选方法

    /// <summary>
    /// 对持仓进行产品类型筛选
    /// </summary>
    public List<PositionInfo> FilterByProductClass(List<PositionInfo> positions)
    {
        return ProductClassFilter.Filter(positions);
    }

    /// <summary>
    /// 对持仓进行品种筛选
    /// </summary>
    public List<PositionInfo> FilterByVariety(List<PositionInfo> positions)
    {
        return VarietyFilter.Filter(positions);
    }

    /// <summary>
    /// 获取可用品种分区
    /// </summary>
    public ProductClass[] GetVarietyVisibleProductClasses(List<PositionInfo> positions)
    {
        // Visible classes are worked out only from positions that pass the current product class
        // filter, so classes hidden by that filter are not offered.
        var productClassFiltered = ProductClassFilter.Filter(positions);
        return VarietyFilter.GetVisibleProductClasses(productClassFiltered);
    }

    #endregion

    #region 模式切换方法

    /// <summary>
    /// 切换到Merge模式
    /// </summary>
    public void SetMergedMode()
    {
        // Writing the setting keeps IsMergedMode, which reads the config on every access, in
        // agreement with ViewMode.
        AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.MergeOrder, true);

        ViewMode = TradeViewMode.Merged;
        SetProductClassFilter(DicPositionFilter["全部"]);
        // Merged mode resets SelectedPositionClass to All but leaves ActiveProductClass as it was.
        UpdateSelectedPositionClass(ProductClass.All);
        SearchStrategy = new MergedSearchStrategy();
        // The event is raised after the filter and strategy are replaced, so handlers see the new
        // state.
        ViewModeChanged?.Invoke(ViewMode);
    }

    /// <summary>
    /// 切换到Normal模式（单产品类型）
    /// </summary>
    public void SetNormalMode(ProductClass productClass)
    {
        AppService.ConfigAccessor.SetProperty<TradeSettings, bool>(s => s.Common.MergeOrder, false);

        ViewMode = TradeViewMode.Normal;
        ActiveProductClass = productClass;
        // The return value is ignored here: an unrecognised description silently yields a Stock
        // filter.
        GetPositionFilter(productClass.GetEnumDescription(), out var filter);
        SetProductClassFilter(filter);
        SearchStrategy = new SingleProductClassSearchStrategy(productClass);
        ViewModeChanged?.Invoke(ViewMode);
    }

    /// <summary>
    /// 更新激活的产品类型（用于Normal模式切换）
    /// </summary>
    public void UpdateActiveProductClass(ProductClass productClass,
        ProductClassChangeSource source = ProductClassChangeSource.Unknown)
    {
        // Passing the current class does nothing: no event is raised and the filter is not
        // rebuilt.
        if (productClass != ActiveProductClass)
        {
            ActiveProductClass = productClass;

            // 通知上层激活产品分类已变更
            ActiveProductClassChanged?.Invoke(new ActiveProductClassChangedEventArgs(productClass, source));

            // In merged mode only ActiveProductClass changes, and the merged filter stays in
            // place.
            if (!IsMergedMode)
            {
                GetPositionFilter(productClass.GetEnumDescription(), out var filter);
                SetProductClassFilter(filter);
                SearchStrategy = new SingleProductClassSearchStrategy(productClass);
            }
        }
    }

    /// <summary>
    /// 更新选中持仓行的产品类型（用于品种树同步选中状态）
    /// </summary>
    public void UpdateSelectedPositionClass(ProductClass productClass)
    {
        SelectedPositionClass = productClass;
    }

    /// <summary>
    /// 设置自定义的品种选择器（用于需要特殊分组的场景）
    /// </summary>
    public void SetVarietySelector(Func<PositionInfo, string> selector)
    {
        // A null selector is ignored, and the previous selector stays active.
        if (selector is null)
        {
            return;
        }

        _varietySelector = selector;
        // 同步更新 VarietyFilter 的选择器
        VarietyFilter.SetVarietySelector(_varietySelector);
    }

    /// <summary>
    /// 获取品种分组名称（用于排序）
    /// </summary>
    private static string GetVarietyInfoName(PositionInfo x)
    {
        // Prefers the registered variety name, then the variety code when the name is empty. When
        // the variety is not registered it falls back to the futures variety code.
        var proCode = new Code_F(x.Symbol);
        var varietyCode = proCode.GetVarietyCode();
        if (VarietyManager.VarietyInfos.TryGetValue(varietyCode, out var varietyInfo))
        {
            if (!string.IsNullOrEmpty(varietyInfo.Name))
            {
                return varietyInfo.Name;
            }

            return varietyCode;
        }

        return proCode.GetFutureVarietyCode();
    }

    public List<PositionInfo> GetSortedPositions(List<PositionInfo> positions)
    {
        // Null or empty input gives a new empty list, not null.
        if (positions == null || positions.Count == 0)
        {
            return new List<PositionInfo>();
        }

        // OrderBy is stable, so positions that share a group name keep their input order.
        var sorted = positions.OrderBy(x => GetVarietyInfoName(x));

        return sorted.ToList();
    }

    public PositionInfo GetFirstPositionOfType(ProductClass productClass, List<PositionInfo> positions)
    {
        if (positions == null || positions.Count == 0)
        {
            // Returns null for null or empty input, and FirstOrDefault below also returns null
            // when no position has the class.
            return null;
        }

        var firstPosition = positions
            .Where(p => p.ProductClass == productClass)
            .OrderBy(x => GetVarietyInfoName(x))
            .FirstOrDefault();

        return firstPosition;
    }

    /// <summary>
    /// 更新品种选择状态
    /// </summary>
    public void UpdateVarietySelection(IEnumerable<string> varieties, bool selectAll)
    {
        // The selection is replaced, not merged. Null varieties leave an empty selection with the
        // given selectAll flag.
        _selectedVarieties.Clear();
        if (varieties != null)
        {
            _selectedVarieties.AddRange(varieties);
        }

        _varietySelectAll = selectAll;
        ApplyVarietySelection();
    }

    public void SetProductClassFilter(IPositionFilter filter)
    {
        ProductClassFilter = filter;
    }

    public bool GetPositionFilter(string productStr, out IPositionFilter filter)
    {
        // The All description always maps to the "全部" entry, whatever text that description has.
        if (productStr == ProductClass.All.GetEnumDescription())
        {
            filter = DicPositionFilter["全部"];
        }
        else if (DicPositionFilter.TryGetValue(productStr, out var dicfilter))
        {
            filter = dicfilter;
        }
        else
        {
            // For an unknown string the method reports false but still supplies a new Stock
            // filter, so callers that ignore the result filter by Stock.
            filter = new SingleProductClassFilter(ProductClass.Stock);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 应用品种筛选到当前 VarietyFilter（由 UpdateVarietySelection 调用）
    /// </summary>
    private void ApplyVarietySelection()
    {
        // Passes the context's own list, so later UpdateVarietySelection calls clear and refill
        // that same list instance.
        VarietyFilter.UpdateVarietySelection(_selectedVarieties, _varietySelectAll);
    }

    #endregion
}
