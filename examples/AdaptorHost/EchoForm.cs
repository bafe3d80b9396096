using CSharpAdaptor;
using DataAdaptor;

namespace AdaptorHost
{
    /// <summary>
    /// A component window: answers the event Greet with the event Greeted, and the method Upper
    /// with its text in capitals.
    /// </summary>
    public class EchoForm : WinFormComBase
    {
        /// <summary>
        /// Called by the adaptor on the component's own thread.
        /// </summary>
        public static void Create(ADAPTER_INFO adapterInfo, CREATE_INFO createInfo)
        {
            EchoForm form = new EchoForm();
            form.Text = createInfo.sInstanceName;
            form.Init(adapterInfo, ref createInfo);
        }

        protected override int HandleEvent(string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            if (sFuncName != "Greet")
            {
                return base.HandleEvent(sSrcName, sFuncName, pParam);
            }
            CSharpUIData reply = new CSharpUIData();
            reply.SetData("text", pParam.GetData("text", "") + " back from " + Text);
            return PostEvent("Greeted", reply);
        }

        protected override int HandleMethod(string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            if (sFuncName != "Upper")
            {
                return ComDefine.CORE_CALL_ERR_INSTANCE_FUNC_NOTFIN;
            }
            pParam.SetData("answer", pParam.GetData("text", "").ToUpperInvariant());
            return ComDefine.CORE_CALL_SUCCESS;
        }
    }
}
