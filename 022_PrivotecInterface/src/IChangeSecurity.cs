namespace Privotec.Interface
{
    /// <summary>
    /// 切换合约 IChartGroup接口应处理此消息,最终作用到IChartFunction接口
    /// </summary>
    public delegate void SendSecurityInfoMessage(SendSecurityMsgEventArgs e);
    /// <summary>
    /// Chart groups raise this when the security changes so functions can switch.
    /// </summary>
    public interface IChangeCodeNotify
    {
        event SendSecurityInfoMessage SendProcessMessage;
    }
}
