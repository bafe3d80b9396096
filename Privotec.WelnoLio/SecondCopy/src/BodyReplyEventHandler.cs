using Privotec.MqApi;

namespace Privotec.WelnoLio
{
    /// <summary>
    /// 报文回执事件  
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void BodyReplyEventHandler(object sender, byte[] e);

}
