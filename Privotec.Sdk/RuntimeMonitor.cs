using System.Diagnostics;
using System.Windows.Controls;
using Privotec.UI.Controls;

namespace Privotec.Sdk
{
    /// <summary>
    /// The debug monitor of the running process: a window with its id, memory, threads and run
    /// time, refreshed each second while it is open.
    /// </summary>
    public class RuntimeMonitor
    {
        public static RuntimeMonitor Current { get; } = new RuntimeMonitor();

        private PrivotecWindow _window;

        public void OpenMonitorWindow()
        {
            if (_window != null)
            {
                _window.Activate();
                return;
            }
            var text = new TextBlock { Margin = new System.Windows.Thickness(10) };
            var timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) => text.Text = Describe(Process.GetCurrentProcess());
            _window = new PrivotecWindow(true, false) { Title = "运行监控", Width = 320, Height = 200, Content = text };
            _window.Closed += (s, e) =>
            {
                timer.Stop();
                _window = null;
            };
            text.Text = Describe(Process.GetCurrentProcess());
            timer.Start();
            _window.Show();
        }

        private static string Describe(Process process)
        {
            return $"进程 {process.Id}\n内存 {process.WorkingSet64 / (1024 * 1024)} MB\n线程 {process.Threads.Count}\n运行 {DateTime.Now - process.StartTime:hh\\:mm\\:ss}";
        }
    }
}
