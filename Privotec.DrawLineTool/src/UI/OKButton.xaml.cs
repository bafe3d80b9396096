using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// Interaction logic for OKButton.xaml
    /// </summary>
    public partial class OKButton : Button
    {
        /// <summary>
        /// Only loads the XAML layout; a plain Button with no added behaviour.
        /// </summary>
        public OKButton()
        {
            InitializeComponent();
        }
    }
}
