using System.Collections.Generic;
using System.Windows.Controls;

namespace Privotec.Interface.Infra
{
    /// <summary>
    /// A standard window as the pop-up debug tool shows it: its body for a preview, editors of its
    /// view model's settings, and those settings as code.
    /// </summary>
    public interface ICommonControlsGettable
    {
        /// <summary>The window's body, taken out of the window to be shown elsewhere.</summary>
        object GetBorderFromWindow();

        /// <summary>An editor for each text and switch setting of the window's view model.</summary>
        StackPanel GetParaControls();

        /// <summary>"ClassName" (the view model's type) and each setting as a C# literal.</summary>
        Dictionary<string, string> GetViewModelInfo();
    }
}
