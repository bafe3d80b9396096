namespace Privotec.BusinessModule
{
    /// <summary>
    /// Opens the hidden monitor and UI-tool windows (from the debug codes and the login box's
    /// debug switch): one of each at a time, brought to the front when already open.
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
    }
}
