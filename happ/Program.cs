using System.Diagnostics;
using System.Reflection;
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
            // Resolved by name, as AppService resolves the data process's services, until
            // Product.Data builds its application class.
            var application = Type.GetType("Product.Data.FutureProDataApplication, Product.Data");
            if (application == null)
            {
                Console.Error.WriteLine("happ: the data process's application (Product.Data.FutureProDataApplication) is not built yet.");
                return 1;
            }
            try
            {
                application.GetMethod("RunInstance").Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            return 0;
        }
    }
}
