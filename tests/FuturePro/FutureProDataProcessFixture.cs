using System.Diagnostics;
using System.IO;
using Privotec.Util.IPC;
using Product.FuturePro;

namespace Tests.FuturePro
{
    /// <summary>
    /// Starts the quote stand-in and FutureProDataProcess.exe as this window process's data process
    /// (logged in there), and starts the window process's side as happ.exe --bu does
    /// (FutureProProduct.StartBuInstance, without events). One for the whole run: AppService's
    /// proxies keep the data process id of their first use, so the data process lives as long as
    /// this process (it ends when its standard input closes, with this process).
    /// </summary>
    public sealed class FutureProDataProcessFixture
    {
        /// <summary>Kept for the run: the data process ends once its standard input, held here, closes.</summary>
        private static FutureProDataProcessFixture _running;

        private readonly Process _process;

        public int Pid => _process.Id;

        public QuoteServer.QuoteServer QuoteServer { get; } = new QuoteServer.QuoteServer();

        public FutureProDataProcessFixture()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FutureProDataProcess.exe");
            var onMono = Type.GetType("Mono.Runtime") != null;
            var self = Process.GetCurrentProcess().Id;
            _process = Process.Start(new ProcessStartInfo
            {
                FileName = onMono ? "mono" : exe,
                Arguments = (onMono ? $"\"{exe}\" " : "") + self + " " + QuoteServer.Port,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            if (_process.StandardOutput.ReadLine() != "ready")
            {
                throw new InvalidOperationException("the data process did not start");
            }
            if (!FutureProProduct.StartBuInstance(new[] { FutureProProduct.BuArgument, $"DataAppProcessId={Pid}", "IsMainBu=True", "WindowId=main" }))
            {
                throw new InvalidOperationException("the window process did not start");
            }
            _running = this;
        }
    }
}
