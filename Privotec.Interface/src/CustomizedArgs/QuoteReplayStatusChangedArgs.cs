using Drawing.Abstraction.Interface;
using System;

namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    /// 行情回放时所属窗口发生状态改变事件
    /// </summary>
    public class QuoteReplayStatusChangedArgs : ChartEventArgs
    {
        /// <summary>
        /// 窗口ID
        /// </summary>
        public String WindowId { get; set; }

        /// <summary>
        /// 是否处于行情回放状态
        /// </summary>
        public bool IsReplay { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="windowId">发生状态改变的窗口的ID</param>
        /// <param name="isReplay">是否处于行情回放状态</param>
        public QuoteReplayStatusChangedArgs(string windowId, bool isReplay)
        {
            // Both values stay settable after construction, so handlers may change them.
            this.WindowId = windowId;
            this.IsReplay = isReplay;
        }
    }
}
