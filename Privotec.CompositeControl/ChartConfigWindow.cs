using System.Windows;
using System.Windows.Controls;
using Flight.Base;
using Jalsavan.Sdk;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// The chart settings window (one for the program): a check box for each on/off setting of the
    /// charts (ChartShowConfig), stored through the config service when the window closes.
    /// </summary>
    public class ChartConfigWindow : TradeWindow
    {
        private static ChartConfigWindow _instance;

        private readonly StackPanel _panel = new StackPanel { Margin = new Thickness(16, 8, 16, 8) };

        public static ChartConfigWindow GetInstance()
        {
            // A WPF window cannot be shown again after Close, so a closed instance is replaced by
            // a new one.
            if (_instance == null || _instance.closed)
            {
                _instance = new ChartConfigWindow();
            }
            return _instance;
        }

        private bool closed;

        private ChartConfigWindow() : base(false)
        {
            Title = "图表设置";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = _panel;
            Loaded += (s, e) => Fill();
            Closed += (s, e) =>
            {
                closed = true;
                // Every close stores the whole config, including settings the user did not touch.
                AppService.ConfigAccessor.Set(_config);
            };
        }

        private ChartShowConfig _config;

        /// <summary>Whether the window is shown.</summary>
        public bool Visible => IsVisible;

        private void Fill()
        {
            // Re-read on every load so the boxes show the stored values. With nothing stored, the
            // boxes show ChartShowConfig's defaults.
            _config = AppService.ConfigAccessor.Get<ChartShowConfig>() ?? new ChartShowConfig();
            _panel.Children.Clear();
            // Only readable and writable bool properties get a box. Other settings are kept as
            // read and written back unchanged.
            foreach (var property in typeof(ChartShowConfig).GetProperties().Where(p => p.PropertyType == typeof(bool) && p.CanRead && p.CanWrite))
            {
                var box = new CheckBox { Content = property.Name, IsChecked = (bool)property.GetValue(_config), Margin = new Thickness(0, 3, 0, 3) };
                // Changes go into _config at once but are stored only when the window closes.
                box.Click += (s, e) => property.SetValue(_config, box.IsChecked == true);
                _panel.Children.Add(box);
            }
        }
    }
}
