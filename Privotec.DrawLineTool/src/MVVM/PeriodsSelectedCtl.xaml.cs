/*
 * Code-behind for a user control with a popup: a mouse-up on the more button opens it and gives it
 * the control's own DataContext, and a mouse-up on an item border closes it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Privotec.DrawLineTool.MVVM
{
    public partial class PeriodsSelectedCtl : UserControl, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        public PeriodsSelectedCtl()
        {
            InitializeComponent();
        }

        private void MoreButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MorePopup.IsOpen = true;
            // Reassigned on every open, so the popup binds to whatever DataContext the control
            // holds at that moment.
            MorePopup.DataContext = this.DataContext;
        }

        private void ItemBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click on any item closes the popup that MoreButton_MouseUp opened.
            MorePopup.IsOpen = false;
        }
    }
}
