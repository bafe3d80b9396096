using Privotec.MqApi;

namespace Privotec.WelnoLio
{
    /// <summary>
    /// 版本验收响应  
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="success"></param>
    public delegate void VerifyEventHandler(object sender, bool success);

}
