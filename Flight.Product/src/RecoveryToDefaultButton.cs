/*
 * A label that acts as a text-style "restore defaults" control, with no border, a transparent
 * background and a Gray6 foreground. Hovering switches the foreground key to C1, and leaving sets
 * C3 rather than the starting Gray6.
 */
namespace Flight.Product
{
    using Flight.Base;
    using Privotec.UI;
    using Privotec.UI.Controls;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal class RecoveryToDefaultButton : Label
    {
        #region 构造函数
        /// <summary>
        /// mw sets the minimum width and mh sets the minimum height; the label can grow beyond
        /// both.
        /// </summary>
        public RecoveryToDefaultButton(int mw, int mh)
        {
            MinHeight = mh;
            MinWidth = mw;
            BorderThickness = new Thickness(0);
            Privotec.UI.Controls.ContentControlExtension.SetBackgroundKey(this, BrushKeys.Transparent);
            Privotec.UI.Controls.ContentControlExtension.SetForegroundKey(this, BrushKeys.Gray6);
            Content = "恢复默认";
            VerticalAlignment = VerticalAlignment.Center;

            // Only the colour changes on hover; click handling is left to the code that places the
            // label.
            MouseEnter += RecoveryToDefaultButton_MouseEnter;
            MouseLeave += RecoveryToDefaultButton_MouseLeave;
        }

        private void RecoveryToDefaultButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Privotec.UI.Controls.ContentControlExtension.SetForegroundKey(this, BrushKeys.C1);
        }

        private void RecoveryToDefaultButton_MouseLeave(object sender, MouseEventArgs e)
        {
            Privotec.UI.Controls.ContentControlExtension.SetForegroundKey(this, BrushKeys.C3);
        }
    }
    #endregion

}
