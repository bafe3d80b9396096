namespace Flight.Base
{
    /// <summary>
    /// 做通知使用，比如查询页面加载时，参数不生效，需要修改配置项后通知页面刷新
    /// 观察者模式通知
    /// </summary>
    public class ChangeFuturesWatchAssistSettingEvent
    {

    }

}
