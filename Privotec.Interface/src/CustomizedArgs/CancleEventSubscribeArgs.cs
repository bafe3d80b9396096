/*
 * Chart event arguments naming the event type whose subscription is to be cancelled.
 */
using Privotec.Interface;

namespace Privotec.Interface.CustomizedArgs
{
    /// <summary>
    ///  取消订阅事件参数
    /// </summary>
    public class CancleEventSubscribeArgs : ChartEventArgs
    {
        public EventType cancleSubscribeEventType;
    }
}
