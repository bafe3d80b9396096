using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// 板块中合约列表被修改事件参数
    /// </summary>
    public class BlockStockSubItemChangedArg
    {
        /// <summary>
        /// 合约板块Id
        /// </summary>
        public int BlockId { set; get; }
    }
}
