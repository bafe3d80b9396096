/*
 * Code-behind for a tool window that is hidden rather than closed, so one instance can be shown
 * again and again. Window_LocationChanged records the window's offset from the working area of the
 * screen under its top-left corner. Window_IsVisibleChanged reapplies that offset when the window
 * becomes visible. It uses the working area of the screen under the mouse, so the window reopens
 * on the screen the user is pointing at. Closing, Esc and the close button all end in Hide(),
 * which keeps the stored offset alive between showings.
 */
using Privotec.DrawLineTool.MVVM.Services;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ScreenHelper = Privotec.Util.ScreenHelper;

namespace Privotec.DrawLineTool.MVVM
{
    /// <summary>
    /// PlanManagerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlanManagerWindow : Window
    {
        #region 变量
        /// <summary>
        /// 策略管理窗体位置(相对屏幕位置)。
        /// </summary>
        Point _planManagerWindowPosition = new Point(-1, -1);
        #endregion
        #region 方法
        /// <summary>
        /// 初始化<see cref="PlanManagerWindow"/>类实例。
        /// </summary>
        public PlanManagerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 移动窗口。
        /// </summary>
        /// <param name="sender">发送对象。</param>
        /// <param name="e">事件参数。</param>
        void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so both the button that changed and
            // the live button state are checked.
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        void CloseButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing Owner detaches the window from its owner before hiding, so it no longer
            // follows the owner's minimize or close. Whoever shows it again must set Owner again
            // if it is wanted.
            Owner = null;
            Hide();
        }
        /// <summary>
        /// 记录位置。
        /// </summary>
        /// <param name="sender">发送对象。</param>
        /// <param name="e">事件参数。</param>
        void Window_LocationChanged(object sender, EventArgs e)
        {
            // The top-left corner is truncated to int only to pick the screen. For example, Left
            // 2020 and Top 100 on a screen whose working area starts at (1920, 0) are stored as
            // (100, 100).
            System.Drawing.Rectangle dpiAdaptWorkingArea = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(new System.Drawing.Point((int)Left, (int)Top));
            _planManagerWindowPosition = new Point(Left - dpiAdaptWorkingArea.Left, Top - dpiAdaptWorkingArea.Top);
        }
        /// <summary>
        /// 修改位置。
        /// </summary>
        /// <param name="sender">发送对象。</param>
        /// <param name="e">事件参数。</param>
        void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((Boolean)e.NewValue))
            {
                System.Drawing.Rectangle dpiAdaptWorkingArea = ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(ScreenHelper.GetDpiAdaptiveMousePoint());
                //如果之前关闭时有设置位置，则修改位置
                if (_planManagerWindowPosition.X > 0 && _planManagerWindowPosition.X < dpiAdaptWorkingArea.Width &&
                    _planManagerWindowPosition.Y > 0 && _planManagerWindowPosition.Y < dpiAdaptWorkingArea.Height)
                {
                    // The offset is reapplied only when both coordinates are strictly positive and
                    // smaller than the working area's width and height. The initial (-1, -1) fails
                    // this test, so the first showing keeps the window's own position, and an
                    // offset of exactly 0 is also ignored.
                    Left = dpiAdaptWorkingArea.Left + _planManagerWindowPosition.X;
                    Top = dpiAdaptWorkingArea.Top + _planManagerWindowPosition.Y;
                }
            }
        }
        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Esc hides the window but, unlike the close button, leaves Owner set.
                Hide();
            }
        }
        /// <summary>
        /// 窗体关闭事件处理
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">参数</param>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the Window object usable, so later Show calls keep
            // working and the remembered position survives.
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// 清空搜索框的代码事件处理
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">参数</param>
        private void PrivotecIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the icon empties the search box declared in the XAML.
            SearchSecurityTb.Text = string.Empty;
        }
        #endregion
    }
}
