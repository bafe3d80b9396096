using System.IO;
using Xunit;

namespace Tests.ProductBase
{
    /// <summary>
    /// A domain with an entry assembly (Jalsavan.Sdk's NewProtocol places the users' folders beside
    /// the exe), where the tests' jobs run apart from the other tests' static state. Any exe of the
    /// build folder serves; the helper process's returns at once without arguments.
    /// </summary>
    public sealed class ProductDomain
    {
        private readonly Runner _runner;

        public ProductDomain()
        {
            var domain = AppDomain.CreateDomain("Product.Base", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
            });
            try
            {
                domain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Privotec.WelnoLio.exe"));
            }
            catch (FileNotFoundException)
            {
            }
            _runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
        }

        /// <summary>Runs a job (a static method) in the domain.</summary>
        public void Run(Action job)
        {
            var failure = _runner.Run(job);
            Assert.True(failure == null, failure);
        }

        public sealed class Runner : MarshalByRefObject
        {
            public string Run(Action job)
            {
                try
                {
                    job();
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
