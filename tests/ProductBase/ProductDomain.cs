using ProductDataTests;
using Xunit;

namespace Tests.ProductBase
{
    /// <summary>
    /// A domain of its own, where the tests' jobs sign in (NewProtocol.CurrentToken) and fix the
    /// layout singletons' folders apart from the other tests' static state.
    /// </summary>
    public sealed class ProductDomain
    {
        private readonly Runner _runner;

        public ProductDomain()
        {
            var domain = DataProcessDomain.NewDomain("Product.Base");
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
