using System;
using System.Runtime.Serialization;
using CSharpAdaptor;
using DataAdaptor;

namespace CSharpAdaptorTests
{
    /// <summary>
    /// A component as the adaptor loads it: answers every sync method with a reply holding its text
    /// in capitals. It is made without the Form constructor, which needs a display; Init and the
    /// message routing touch no window.
    /// </summary>
    public class EchoComponent : WinFormComBase
    {
        public static void Create(ADAPTER_INFO adapterInfo, CREATE_INFO createInfo)
        {
            var com = (EchoComponent)FormatterServices.GetUninitializedObject(typeof(EchoComponent));
            GC.SuppressFinalize(com);
            com.Init(adapterInfo, ref createInfo);
        }

        protected override int HandleMethod(string sSrcName, string sFuncName, CSharpUIData pParam)
        {
            var reply = new CSharpUIData();
            reply.SetData("text", pParam.GetData("text", "").ToUpperInvariant());
            return CallMethodResp(sSrcName, sFuncName, reply);
        }
    }
}
