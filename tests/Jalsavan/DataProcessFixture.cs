/*
 * Runs the data process as a child with redirected standard streams, waits for its ready line,
 * then records its pid as the data process for IPC; disposal closes its input and waits for it to
 * exit.
 */
using System.Diagnostics;
using System.IO;
using Privotec.Util.IPC;

namespace Tests.Jalsavan
{
    /// <summary>
    /// Starts JalsavanDataProcess.exe as this process's data process and points
    /// IPCMessageDispatcher.DataAppPID at it, as a window process finds its data process.
    /// </summary>
    public sealed class DataProcessFixture : IDisposable
    {
        private readonly Process _process;

        public int Pid => _process.Id;

        public DataProcessFixture()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalsavanDataProcess.exe");
            // Under Mono the exe runs through the mono host, with its quoted path ahead of this
            // process's id, the one argument the data process reads.
            var onMono = Type.GetType("Mono.Runtime") != null;
            var self = Process.GetCurrentProcess().Id;
            _process = Process.Start(new ProcessStartInfo
            {
                FileName = onMono ? "mono" : exe,
                Arguments = (onMono ? $"\"{exe}\" " : "") + self,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            // Blocks until the child's first output line; anything but "ready" throws, so no test
            // starts before the child listens.
            if (_process.StandardOutput.ReadLine() != "ready")
            {
                throw new InvalidOperationException("the data process did not start");
            }
            IPCMessageDispatcher.DataAppPID = _process.Id;
        }

        public void Dispose()
        {
            // The data process exits once its standard input closes; after five seconds without
            // exiting it is killed.
            _process.StandardInput.Close();
            if (!_process.WaitForExit(5000))
            {
                _process.Kill();
            }
        }
    }
}
