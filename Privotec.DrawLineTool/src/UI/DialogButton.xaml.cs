using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// Interaction logic for DialogButton.xaml
    /// </summary>
    public partial class DialogButton : Button
    {
        /// <summary>
        /// Only loads the XAML layout; a plain Button with no added behaviour.
        /// </summary>
        public DialogButton()
        {
            InitializeComponent();
        }
    }
}
