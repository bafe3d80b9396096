using System.Diagnostics;
using System.Runtime.CompilerServices;
using Privotec.Util.IPC;
using Product.FuturePro;

namespace Happ
{
    /// <summary>
    /// The terminal's executable. Started without "--bu" it is the data process
    /// (<c>Product.Data.FutureProDataApplication.RunInstance</c>), which launches itself again as
    /// <c>happ.exe --bu DataAppProcessId=.. ParentEventName=.. ChildEventName=.. IsMainBu=.. WindowId=..</c>
    /// for each window process (<c>DataProcessMessageHub.TryLaunchBuApp</c>).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (FutureProProduct.IsBuStart(args))
            {
                // A window process: the handshake with the data process that launched it; it lives
                // as long as that process does.
                if (!FutureProProduct.StartBuInstance(args))
                    return 1;
                while (Process.GetProcesses().Any(p => p.Id == IPCMessageDispatcher.DataAppPID))
                    Thread.Sleep(1000);
                return 0;
            }
            RunDataProcess(args);
            return 0;
        }

        /// <summary>
        /// The data process (a WPF application). In a method of its own, so that a window process
        /// started with "--bu" never loads the WPF types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunDataProcess(string[] args)
        {
            Product.Data.FutureProDataApplication.RunInstance(args);
        }
    }
}
