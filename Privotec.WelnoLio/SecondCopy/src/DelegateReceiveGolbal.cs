/*
 * Delegate types receiving a MsgData; the reply variant returns a string.
 */
using Privotec.MqApi;

namespace Privotec.WelnoLio
{
    public delegate void DelegateReceiveGolbal(MsgData data);

    public delegate string DelegateReplyGolbal(MsgData data);
}
