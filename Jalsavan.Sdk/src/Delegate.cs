
using Flight.Sdk;
namespace Jalsavan.Sdk
{
    /// <summary>
    /// 持仓改表
    /// </summary>
    /// <param name="sender"></param>
    public delegate void PositionChangedEventHandler(object sender);

    /// <summary>
    /// 板块列表改变事件
    /// </summary>
    public delegate void block_list_changed_handler();

    /// <summary>
    /// The int identifies which block's securities changed.
    /// </summary>
    public delegate void block_securities_changed_handler(int id);

    /// <summary>
    /// 操作价格改变
    /// </summary>
    /// <param name="price"></param>
    public delegate void OperationPriceChanged(double price);

    /// <summary>
    /// 主图代码改变
    /// </summary>
    /// <param name="mainCodeArgs"></param>
    public delegate void OnCodeChanged(MainCodeArgs mainCodeArgs);

    /// <summary>
    /// 最大手数代理
    /// </summary>
    /// <param name="maxLots"></param>
    public delegate void MaxOrderLotsChanged(int maxLots);
}
