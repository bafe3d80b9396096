/*
 * Runs a component end to end through the adaptor, with a Cdecl delegate in Middle.dll standing as
 * the host's core. The map points the name Echo at this test assembly, Create builds EchoComponent
 * from it, and the test waits for the component's CORE_OPT_SETEVENT call before routing an Upper
 * method to that instance. It then checks the CORE_RESULT reply the core receives and the error an
 * unknown instance name gets.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using CSharpAdaptor;
using DataAdaptor;
using Xunit;

public unsafe class ComponentRoutingTests
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int CallHandler(string sDestName, string sSrcName, string sType, string sFuncName, IntPtr pParam, bool bAsyn);

    // Middle.dll's stand-in hands every Call to the handler set here, as the host's core would take it.
    [DllImport("Middle.dll")]
    private static extern void SetCallHandler(CallHandler handler);

    [Fact]
    public void MethodReachesCreatedComponentAndItsReplyReachesTheHost()
    {
        var registered = new ManualResetEventSlim();
        string replyDest = null, replySrc = null, replyFunc = null, replyText = null;
        // The reply fields are read as soon as HandleCallback returns, so the test expects a call
        // with bAsyn false to be answered before that return.
        CallHandler core = (dest, src, type, func, p, asyn) =>
        {
            if (func == ComDefine.CORE_OPT_SETEVENT) registered.Set();
            if (type == ComDefine.CORE_RESULT)
            {
                replyDest = dest; replySrc = src; replyFunc = func;
                replyText = new CSharpUIData((void*)p).GetData("text", null);
            }
            return ComDefine.CORE_CALL_SUCCESS;
        };
        string cfg = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lua");
        // The module name is this test assembly's own file name, so the adaptor loads
        // EchoComponent from the assembly running the tests.
        File.WriteAllText(cfg, "function GetComponent() return '{\"Echo\":\"" + Path.GetFileName(typeof(ComponentRoutingTests).Assembly.Location) + "\"}' end");
        SetCallHandler(core);
        try
        {
            Adator adaptor = Adator.Instance;
            adaptor.SetComConfigPath(cfg);
            adaptor.Init();
            // The create JSON's namespace and class name the type the adaptor instantiates from
            // the Echo module.
            Assert.Equal(ComDefine.CORE_CALL_SUCCESS, adaptor.Create("Echo", "echo-route", "{\"namespace\":\"CSharpAdaptorTests\",\"class\":\"EchoComponent\"}", null));
            // The component has registered its handlers once it tells the core its events.
            Assert.True(registered.Wait(TimeSpan.FromSeconds(10)));

            var call = new CSharpUIData();
            call.SetData("text", "abc");
            Assert.Equal(ComDefine.CORE_CALL_SUCCESS, adaptor.HandleCallback("echo-route", ComDefine.Core, ComDefine.CORE_METHOD, "Upper", call.GetUiData(), false));
            Assert.Equal(ComDefine.Core, replyDest);
            Assert.Equal("echo-route", replySrc);
            Assert.Equal("Upper", replyFunc);
            Assert.Equal("ABC", replyText);
            Assert.Equal(ComDefine.CORE_CALL_ERR_INSTANCE_NULL, adaptor.HandleCallback("nobody", ComDefine.Core, ComDefine.CORE_METHOD, "Upper", call.GetUiData(), false));
        }
        finally
        {
            // The handler is cleared first; GC.KeepAlive keeps the delegate reachable until then,
            // since a native function pointer alone does not stop the collector from freeing it.
            SetCallHandler(null);
            GC.KeepAlive(core);
            File.Delete(cfg);
        }
    }
}
