/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Interaction logic for DiyArbitrageInstruction.xaml
    /// </summary>
    public partial class DiyArbitrageInstruction : UserControl
    {
        public DiyArbitrageInstruction()
        {
            this.InitializeComponent();
        }
    }
}
