using System;

namespace Privotec.Interface
{
    /// <summary>
    /// 图表消息处理器
    /// </summary>
    /// <param name="type"></param>
    /// <param name="e"></param>
    public delegate void ChartNotifyEventHandler(EventType type, EventArgs e);

    /// <summary>
    /// 图表子窗口消息处理器
    /// </summary>
    /// <param name="type"></param>
    /// <param name="e"></param>
    public delegate void ChartNotifyHostEventHandler(EventType type, object sender, EventArgs e);
}
