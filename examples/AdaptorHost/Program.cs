using CSharpAdaptor;
using DataAdaptor;
using System.Runtime.InteropServices;
using System.Threading;

namespace AdaptorHost
{
    /// <summary>
    /// Does what the native host does with CSharpAdaptor: points it at components.lua, creates the
    /// EchoForm component, sends it an event and a sync method call, and prints the answers.
    /// </summary>
    internal static unsafe class Program
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CallHandler(string sDestName, string sSrcName, string sType, string sFuncName, IntPtr pParam, bool bAsyn);

        [DllImport("Middle.dll")]
        private static extern void SetCallHandler(CallHandler handler);

        // Held here so the delegate lives as long as Middle.dll keeps its pointer.
        private static readonly CallHandler s_handler = OnCall;
        private static readonly ManualResetEventSlim s_registered = new ManualResetEventSlim();

        private static int Main()
        {
            SetCallHandler(s_handler);
            Adator adaptor = Adator.Instance;
            adaptor.SetComConfigPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "components.lua"));
            adaptor.Init();

            int ret = adaptor.Create("EchoForm", "echo1", "{\"namespace\":\"AdaptorHost\",\"class\":\"EchoForm\"}", null);
            Console.WriteLine("create EchoForm as echo1: " + ret);
            // The component is ready once it has told the core its events.
            if (ret < 0 || !s_registered.Wait(TimeSpan.FromSeconds(30)))
            {
                Console.WriteLine("echo1 did not start");
                return 1;
            }

            CSharpUIData greet = new CSharpUIData();
            greet.SetData("text", "hello");
            ret = adaptor.HandleCallback("echo1", ComDefine.Core, ComDefine.CORE_EVENT, "Greet", greet.GetUiData(), true);
            Console.WriteLine("event Greet to echo1: " + ret);

            CSharpUIData upper = new CSharpUIData();
            upper.SetData("text", "abc");
            ret = adaptor.HandleCallback("echo1", ComDefine.Core, ComDefine.CORE_METHOD, "Upper", upper.GetUiData(), false);
            Console.WriteLine("method Upper on echo1: " + ret + ", answer " + upper.GetData("answer", ""));
            return 0;
        }

        /// <summary>
        /// The core's end of Middle.dll's Call: every message a component sends out arrives here.
        /// </summary>
        private static int OnCall(string sDestName, string sSrcName, string sType, string sFuncName, IntPtr pParam, bool bAsyn)
        {
            CSharpUIData data = new CSharpUIData((void*)pParam);
            Console.WriteLine("core got " + sType + " " + sFuncName + " from " + sSrcName + ": " + data.GetData("text", ""));
            if (sFuncName == ComDefine.CORE_OPT_SETEVENT)
            {
                s_registered.Set();
            }
            return ComDefine.CORE_CALL_SUCCESS;
        }
    }
}
