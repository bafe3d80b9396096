/*
 * A tool palette control. Releasing the mouse on one of its Border elements raises BorderMouseUp
 * with that border's Name, and pressing the custom border opens DrawlineCustomToolWindow as a
 * dialog. The bubbles on the bull and bear profit-loss line tools are hidden once their tool is
 * clicked. That choice is saved in the init profile as "false", so CheckBtnBubbleVisible hides
 * them again each time the control is built.
 */
using Privotec.DrawLineTool.Util;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// Interaction logic for DrawlineAllToolControl.xaml
    /// </summary>
    public partial class DrawlineAllToolControl : UserControl
    {
        public event System.Action<string> BorderMouseUp;

        public DrawlineAllToolControl()
        {
            // The app-wide DiyScrollViewer style is added as the implicit ScrollViewer style
            // before InitializeComponent, so ScrollViewers inside this control pick it up.
            var myScrollViewStyle = System.Windows.Application.Current.Resources["DiyScrollViewer"] as System.Windows.Style;
            this.Resources.Add(typeof(ScrollViewer), myScrollViewStyle);
            InitializeComponent();
            CheckBtnBubbleVisible();
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                var selectedControl = sender as Border;
                if (selectedControl != null)
                {
                    // A bubble is hidden and its state saved only while it is visible, so repeat
                    // clicks write nothing; the event is raised for every border either way.
                    if (selectedControl.Name == DrawlineConfigNames.BullProfitLossLine && BullProfitLossLineBubble.IsVisible)
                    {
                        BullProfitLossLineBubble.Visibility = System.Windows.Visibility.Collapsed;
                        DrawlineConfigSetting.SaveInitProfile("BullProfitLossLineBubbleVisible", "false");
                    }
                    else if (selectedControl.Name == DrawlineConfigNames.BearProfitLossLine && BearProfitLossLineBubble.IsVisible)
                    {
                        BearProfitLossLineBubble.Visibility = System.Windows.Visibility.Collapsed;
                        DrawlineConfigSetting.SaveInitProfile("BearProfitLossLineBubbleVisible", "false");
                    }
                    BorderMouseUp?.Invoke(selectedControl.Name);
                }
            }
        }

        private void CustomBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var customToolContorl = new DrawlineCustomToolWindow();
            customToolContorl.ShowDialogWindow();
        }

        public void CheckBtnBubbleVisible()
        {
            if (DrawlineConfigSetting.GetInitProfile("BullProfitLossLineBubbleVisible") == "false")
            {
                BullProfitLossLineBubble.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (DrawlineConfigSetting.GetInitProfile("BearProfitLossLineBubbleVisible") == "false")
            {
                BearProfitLossLineBubble.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
