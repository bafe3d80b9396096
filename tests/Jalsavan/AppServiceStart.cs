using Tests.FuturePro;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The tests of jobs that go through AppService in this (window) process. AppService builds
    /// its registry once per process and its proxies keep the data process id they were made with,
    /// so these tests share one data process for the whole run (FutureProDataProcess, logged in at
    /// the quote stand-in), started as happ.exe --bu starts a window process.
    /// They are skipped for now: AppService's static constructor registers 017's
    /// Flight.Product.StopInteractHelper by name in every process and throws while that class is
    /// not built. They pass once it is (remove the Skip then), as long as no test touches AppService
    /// before this collection's data process is up: its window-process proxies keep the data
    /// process id of their first use for the rest of the run.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AppServiceStart : ICollectionFixture<FutureProDataProcessFixture>
    {
        public const string Name = "AppService window process";

        public const string Waits = "AppService cannot start until 017's StopInteractHelper builds";
    }
}
