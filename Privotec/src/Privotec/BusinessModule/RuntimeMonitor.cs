using Privotec.BusinessModule;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Privotec.Sdk
{
    /// <summary>
    /// Opens the hidden monitor and UI-tool windows (from the debug codes and the login box's
    /// debug switch): one of each at a time, brought to the front when already open. A window it
    /// is powered on for hands what is typed in it, up to Enter, to the debug codes.
    /// </summary>
    public class RuntimeMonitor
    {
        public static RuntimeMonitor Current { get; } = new RuntimeMonitor();

        private MonitorWindow _monitorWindow;
        private UIToolWindow _uiToolWindow;

        public void OpenMonitorWindow()
        {
            if (_monitorWindow == null)
            {
                _monitorWindow = new MonitorWindow();
                _monitorWindow.Closed += (sender, e) => _monitorWindow = null;
                _monitorWindow.Show();
            }
            _monitorWindow.Activate();
        }

        public void OpenUIToolWindow()
        {
            if (_uiToolWindow == null)
            {
                _uiToolWindow = new UIToolWindow();
                _uiToolWindow.Closed += (sender, e) => _uiToolWindow = null;
                _uiToolWindow.Show();
            }
            _uiToolWindow.Activate();
        }
    
        public void PowerOn(Window window)
        {
            var typed = new StringBuilder();
            window.PreviewTextInput += (sender, e) =>
            {
                if (typed.Length > 32) typed.Clear();
                typed.Append(e.Text);
            };
            window.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key != Key.Enter) return;
                PrivotecDebugerManager.Current.TryExcuteCommand(typed.ToString());
                typed.Clear();
            };
        }
    }
}
