using Privotec.MqApi;

namespace Privotec.WelnoLio
{
    #region 接收数据全局委托
    /// <summary>
    /// 接收数据全局委托_rebuild
    /// </summary>
    /// <param name="data">接收的消息</param>
    public delegate void DelegateReceiveGolbal(MsgData data);

    #endregion

    #region 处理回复全局委托
    /// <summary>
    /// 处理回复全局委托_rebuild
    /// </summary>
    /// <param name="data">接收的消息</param>
    /// <returns>回复内容</returns>
    public delegate string DelegateReplyGolbal(MsgData data);
    #endregion

    #region 处理回复委托
    /// <summary>
    /// 处理回复委托
    /// </summary>
    public delegate void BodyReplyEventHandler(object sender, byte[] e);
    #endregion


    #region 计算结果事件
    /// <summary>
    /// 验证结果事件
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="success">验证是否成功</param>
    public delegate void VerifyEventHandler(object sender, bool success);
    #endregion
}
