using System.IO;
using Privotec.WelnoLio;
using ProductDataTests;
using Xunit;

namespace Tests.WelnoLio
{
    /// <summary>
    /// Gives the helper process its own domain, with its exe as the domain's entry assembly (the code
    /// reads its files beside it), so that its static state stays apart from the other tests.
    /// </summary>
    public sealed class HelperProcessFixture
    {
        private readonly Terminal _terminal;

        public HelperProcessFixture()
        {
            var domain = DataProcessDomain.NewDomain("Privotec.WelnoLio");
            // Main with no argument: it returns at once on Windows, and stops here already at the
            // WPF assembly that Mono lacks.
            try
            {
                domain.ExecuteAssembly(typeof(FutureHelperProduct).Assembly.Location);
            }
            catch (FileNotFoundException)
            {
            }
            _terminal = (Terminal)domain.CreateInstanceAndUnwrap(typeof(Terminal).Assembly.FullName, typeof(Terminal).FullName);
        }

        /// <summary>Runs a job (a static method) in the helper's domain.</summary>
        public void Run(Action job)
        {
            var failure = _terminal.Run(job);
            Assert.True(failure == null, failure);
        }
    }
}
