/*
 * Watches a process by id. A thread-pool task checks once a second whether the process has exited,
 * then invokes the callback once on that pool thread. If the lookup throws
 * InvalidOperationException or ArgumentException, the error is logged and the callback runs
 * immediately on the calling thread.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Privotec.Util;

namespace Product.Base
{
    public class ProcessHelper
    {
        public static Mutex exeStartMutex;
        public static void MonitorProcess(int pid, System.Action onProcessExit)
        {
            Process process;
            try
            {
                process = Process.GetProcessById(pid);
                if (process == null)
                {
                    return;
                }

                Task.Run(async () =>
                {
                    do
                    {
                        // The delay comes before the first check, so the callback fires at least
                        // one second after the call.
                        await Task.Delay(1000);
                    } while (!process.HasExited);
                    onProcessExit?.Invoke();
                });
            }
            catch (System.Exception err) when (err is System.InvalidOperationException || err is System.ArgumentException)
            {
                APMLogger.AddQuoteExceptionAndLocal(err, "ProcessHelper.MonitorProcess");
                onProcessExit?.Invoke();
            }
        }
    }
}
