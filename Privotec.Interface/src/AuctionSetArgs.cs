using Drawing.Abstraction.Interface;
using Privotec.Api.Quotes;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 集合竞价设置
    /// </summary>
    public class AuctionSetArgs:ChartEventArgs
    {
        /// <summary>
        /// 集合竞价操作
        /// </summary>
        public string AuctionOperation { get; set; }
    }
}
