using Tests.FuturePro;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The tests of jobs that go through AppService in this (window) process. AppService builds
    /// its registry once per process and its proxies keep the data process id they were made with,
    /// so these tests share one data process for the whole run (FutureProDataProcess, logged in at
    /// the quote stand-in), started as happ.exe --bu starts a window process. The collection runs
    /// first (AppServiceFirst), so that data process is up before any other test touches
    /// AppService, and it lives until the run ends.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AppServiceStart : ICollectionFixture<FutureProDataProcessFixture>
    {
        public const string Name = "AppService window process";
    }
}
