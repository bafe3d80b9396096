using System.ComponentModel;
using System.IO;
using Privotec.UI.Controls;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// A window of the multi-screen layout, with its id and primary flag, and its settings kept in
    /// users\&lt;account&gt;\MultiScreen\DefaultConfig\&lt;id&gt;\ (MutilPeriodConfig names it; the multi-period page uses it too).
    /// WindowBeforeClosing runs before the window closes; a handler may cancel the close.
    /// </summary>
    public class LayoutWindow : HotKeyWindow
    {
        public LayoutWindow(string id, bool isPrimary)
        {
            ID = id;
            IsPrimary = isPrimary;
            MutilPeriodConfigInstance = new MutilPeriodConfig(id);
            var directory = ConfigDirectory;
            QuotationPageConfig = new SimplePageConfig(Path.Combine(directory, "QuotationPage.json"));
            WindowConfig = new WindowConfig(Path.Combine(directory, "Window.json"));
            LayoutConfigInstance = new LayoutConfig(Path.Combine(directory, "DiyLayout"));
            ChartDeputyConfigInstance = new ChartDeputyConfig(Path.Combine(directory, "ChartDeputy.json"));
            SmallChartDeputyConfigInstance = new ChartDeputyConfig(Path.Combine(directory, "SmallChartDeputy.json"));
            TrendAverageComptibleInstance = new TrendAverageComptible(Path.Combine(directory, "TrendAverage.json"));
        }

        public string ID { get; }

        public bool IsPrimary { get; }

        /// <summary>
        /// The window's page host, when it is the window's content.
        /// </summary>
        public MainWidget MainWidget => Content as MainWidget;

        public string ConfigDirectory => MutilPeriodConfigInstance.ConfigDirectory;

        public SimplePageConfig RightSmallChartConfig { get; } = new SimplePageConfig();

        public SimplePageConfig QuotationPageConfig { get; }

        public WindowConfig WindowConfig { get; }

        public LayoutConfig LayoutConfigInstance { get; }

        public MutilPeriodConfig MutilPeriodConfigInstance { get; }

        public ChartDeputyConfig ChartDeputyConfigInstance { get; }

        public ChartDeputyConfig SmallChartDeputyConfigInstance { get; }

        public TrendAverageComptible TrendAverageComptibleInstance { get; }

        public event CancelEventHandler WindowBeforeClosing;

        protected override void OnClosing(CancelEventArgs e)
        {
            WindowBeforeClosing?.Invoke(this, e);
            base.OnClosing(e);
        }
    }
}
