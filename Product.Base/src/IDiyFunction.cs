using System.Collections.Generic;
using System.Windows.Controls;

namespace Product.Base
{
    /// <summary>
    /// A function plugged into the layout page (FuturesDiyPage.RegisterFunction): it names the
    /// events it follows, is told of each, and is handed the page's tab control.
    /// </summary>
    public interface IDiyFunction
    {
        List<DiyEventType> NeededEvents { get; }

        TabControl TabControlContainer { get; set; }

        void OnNotifyCustomEvent(DiyEventType type, object sender, EventArgs args);
    }
}
