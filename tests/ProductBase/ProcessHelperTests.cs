/*
 * Checks that ProcessHelper.MonitorProcess runs its action after the process with the given id
 * exits, and at once, before returning, when no process has that id.
 */
using System.Diagnostics;
using System.Threading;
using Product.Base;
using Xunit;

namespace Tests.ProductBase
{
    public class ProcessHelperTests
    {
        [Fact]
        public void ActsWhenTheWatchedProcessExits()
        {
            var process = Process.Start(new ProcessStartInfo("sleep", "1") { UseShellExecute = false });
            using (var exited = new ManualResetEventSlim())
            {
                ProcessHelper.MonitorProcess(process.Id, exited.Set);

                // The one-second sleep is still running here, so the action must not have fired
                // yet; it then gets up to five seconds.
                Assert.False(exited.IsSet);
                Assert.True(exited.Wait(5000));
                Assert.True(process.HasExited);
            }
        }

        [Fact]
        public void ActsAtOnceWhenNoProcessHasTheId()
        {
            var process = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false });
            process.WaitForExit();
            int pid = process.Id;
            process.Dispose();
            bool acted = false;

            ProcessHelper.MonitorProcess(pid, () => acted = true);

            Assert.True(acted);
        }
    }
}
