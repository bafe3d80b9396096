using System;

namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    /// Base for chart event arguments; handlers set IsDone to report that they handled the event.
    /// </summary>
    public class ChartEventArgs : EventArgs
    {
        /// <summary>
        /// 是否响应完成 / 是否绘图完成
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 用于隔离因变量死循环调用的消息参数，非业务类消息参数
        /// </summary>
        public System.EventArgs RealEventArgs { get; set; }
    }
}
