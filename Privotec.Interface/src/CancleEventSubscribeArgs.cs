/*
 * Chart event argument holding one public EventType field, set after construction.
 */
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    /// <summary>
    /// 取消绑定事件的参数
    /// </summary>
    public class CancleEventSubscribeArgs:ChartEventArgs
    {
        public EventType cancleSubscribeEventType;
    }
}
