using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// A dialog around a business control (a settings page, an order confirmation, a contract
    /// picker) with a bottom bar of buttons (BottomBarType) and an optional "不再提示" box.
    /// </summary>
    public class BusinessWindow : StandardWindow
    {
        private readonly Button btnLeft = new Button { Content = "确定", MinWidth = 64, Margin = new Thickness(0, 0, 8, 0) };
        private readonly Button btnCancel = new Button { Content = "取消", MinWidth = 64 };

        public BusinessWindow(UIElement content, BottomBarType bottomBarType = BottomBarType.ConfirmOrCancel)
        {
            CkbNoTip = new CheckBox { Content = "不再提示", VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
            // With LeftButton the single button closes with Right. In every other layout it closes
            // with OK.
            var confirmResult = bottomBarType == BottomBarType.LeftButton ? StandardDialogResult.Right : StandardDialogResult.OK;
            btnLeft.Click += (sender, e) => Close(confirmResult);
            btnCancel.Click += (sender, e) => Close(StandardDialogResult.Close);
            // The cancel button shows only for ConfirmOrCancel.
            btnCancel.Visibility = bottomBarType == BottomBarType.ConfirmOrCancel ? Visibility.Visible : Visibility.Collapsed;

            // LastChildFill is off, so the button stack stays at the right instead of stretching
            // across the bar.
            var bar = new DockPanel { Margin = new Thickness(12, 8, 12, 12), LastChildFill = false };
            DockPanel.SetDock(CkbNoTip, Dock.Left);
            bar.Children.Add(CkbNoTip);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(btnLeft);
            buttons.Children.Add(btnCancel);
            DockPanel.SetDock(buttons, Dock.Right);
            bar.Children.Add(buttons);

            var panel = new DockPanel();
            // The bar must be added before the content. A DockPanel lays children out in order,
            // and the last child, the content, fills whatever the bar leaves.
            DockPanel.SetDock(bar, Dock.Bottom);
            panel.Children.Add(bar);
            panel.Children.Add(content);
            Content = panel;
        }

        public CheckBox CkbNoTip { get; }

        public string LeftButtonText
        {
            get => btnLeft.Content as string;
            set => btnLeft.Content = value;
        }

        public Visibility CheckBoxVisibility
        {
            get => CkbNoTip.Visibility;
            set => CkbNoTip.Visibility = value;
        }
    }
}
