/*
 * Code-behind for a user control whose only logic is loading its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privotec.DrawLineTool.MVVM
{
    /// <summary>
    /// Interaction logic for PlanDisplayBoardCtl.xaml
    /// </summary>
    public partial class PlanDisplayBoardCtl : UserControl
    {
        public PlanDisplayBoardCtl()
        {
            InitializeComponent();
        }
    }
}
