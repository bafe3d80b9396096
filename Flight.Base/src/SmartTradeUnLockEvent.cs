namespace Flight.Base
{
    /// <summary>
    /// 智能锁定后，解锁发送消息
    /// 观察者模式通知
    /// </summary>
    public class SmartTradeUnLockEvent
    {

    }

}
