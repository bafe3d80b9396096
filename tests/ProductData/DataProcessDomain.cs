using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Privotec.Util.IPC;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// A domain of its own that plays the data process: its process ids are set as
    /// FutureProDataApplication.RunInstance sets them (the data process id is its own), so Jalsavan.Sdk's
    /// AppService registers Product.Data's Dp handlers there, and the jobs reach them through
    /// AppService.GetService as the data process does. The test process itself stays a window
    /// process (AppServiceStart).
    /// </summary>
    public sealed class DataProcessDomain
    {
        private readonly Runner _runner;

        public DataProcessDomain()
        {
            var domain = NewDomain("Product.Data");
            _runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
        }

        /// <summary>
        /// A domain beside the tests' own, on their folder and config file (also the domains of
        /// ProductDomain and HelperProcessFixture).
        /// </summary>
        public static AppDomain NewDomain(string name) => AppDomain.CreateDomain(name, null, new AppDomainSetup
        {
            ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
            ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
        });

        /// <summary>Runs a job (a static method) in the domain.</summary>
        public void Run(Func<Task> job)
        {
            var failure = _runner.Run(job);
            Assert.True(failure == null, failure);
        }

        public sealed class Runner : MarshalByRefObject
        {
            public Runner()
            {
                int currentProcessId = Process.GetCurrentProcess().Id;
                IPCMessageDispatcher.DataAppPID = currentProcessId;
                IPCMessageDispatcher.MainBuAppPID = currentProcessId;
                IPCMessageDispatcher.CurrentProcessRole = "happ";
                IPCMessageDispatcher.CurrentWindowId = "data";
            }

            public string Run(Func<Task> job)
            {
                try
                {
                    job().GetAwaiter().GetResult();
                    return null;
                }
                catch (Exception e)
                {
                    return e.ToString();
                }
            }

            public override object InitializeLifetimeService() => null;
        }
    }
}
