using System.Reflection;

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
            if (args.Contains("--bu"))
            {
                // The window process is Product.FuturePro's, which the commit does not hold.
                Console.Error.WriteLine("happ --bu: the window process (Product.FuturePro) is not part of this build.");
                return 1;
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
