using Flight.Base;
using Privotec.Core.Protocols;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 自选股数据类
    /// </summary>
    public sealed class SelfCode
    {
        public string StockName { get; set; }

        public string StockCode { get; set; }

        /// <summary>
        /// 市场编码 WindMarketIn 使用两位市场编码，系统使用四位市场编码
        /// </summary>
        public string StockMarket { get; set; }
    }
}
