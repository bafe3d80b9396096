using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// Interaction logic for CloseButton.xaml
    /// </summary>
    public partial class CloseButton : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout; the control has no behaviour of its own.
        /// </summary>
        public CloseButton()
        {
            InitializeComponent();
        }
    }
}
