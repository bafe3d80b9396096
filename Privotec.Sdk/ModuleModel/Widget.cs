using System.Windows.Controls;
using Privotec.Interface;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// Base of the layout widgets that ModuleHost.CreateWidget creates. A widget feeds its data
    /// while it is shown: StartDataFeed runs when it is loaded, StopDataFeed when it is unloaded.
    /// </summary>
    public class Widget : UserControl
    {
        public Widget()
        {
            Loaded += (sender, e) => StartDataFeed();
            Unloaded += (sender, e) => StopDataFeed();
        }

        /// <summary>
        /// The key the widget was created under (ModuleHost) or stored under in a layout.
        /// </summary>
        public string WidgetKey { get; set; }

        /// <summary>The widget's one child element (its content), as the chart groups set it.</summary>
        public System.Windows.UIElement Child
        {
            get => Content as System.Windows.UIElement;
            set => Content = value;
        }

        /// <summary>
        /// The group whose linkage (security, period) the widget follows.
        /// </summary>
        public WidgetGroup CastGroup { get; set; }

        public virtual bool isLogicSealMember { get; set; }

        public virtual void MarketChanged(string market)
        {
        }

        public virtual void StartDataFeed()
        {
        }

        public virtual void StopDataFeed()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
