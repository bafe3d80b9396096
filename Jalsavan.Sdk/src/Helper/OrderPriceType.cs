namespace Jalsavan.Sdk.Helper
{
    /// <summary>
    /// 报价方式
    /// </summary>
    public enum OrderPriceType
    {

        /// <summary>
        /// 价值，客户端使用
        /// </summary>
        Double = 0,

        /// <summary>
        /// 最新价
        /// </summary>
        Latest = 1
    }
}
