/*
 * Shows a small topmost notification window in the bottom-right corner of the work area, built in
 * code from a title row, a trimmed message and a bottom row holding a popup-setting checkbox and a
 * details link. StartPopu gates each request on the group's popuWindow setting and a static Count
 * of at most three counted popups, then InitData fills the controls, hooks Loaded and shows the
 * window. Loaded places it and starts a ten-second close timer that pauses while the mouse is over
 * the window. Clicking the link, or the message for positive group types, closes the popup and
 * routes through DoClick.
 */
using Privotec.CompositeControl.WebIntegration;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Privotec.BusinessModule
{
    public partial class NotificationPopu
    {
        #region 声明字段
        private Border _mainBorder;
        private DockPanel _mainDoc;
        private DockPanel _bottomDoc;
        /// <summary>
        /// Shared by every instance: raised by StartPopu and lowered in PopuWin_Closed, so it
        /// counts popups currently open; counted requests are refused once it reaches 3.
        /// </summary>
        public static int Count = 0;
        /// <summary>
        /// Auto-close timer: started when the window loads, stopped while the mouse is over the
        /// window and on every close path, so an untouched popup closes after ten seconds.
        /// </summary>
        private DispatcherTimer _hideTimer;
        private PrivotecWindow PopuWin;
        private CefWPFBrowser _cefWinform;
        private System.Windows.Controls.Label _imageLab;
        private TextBlock _titleBlock;
        private TextBlock _messageBlock;
        private TextBlock _textMore;
        private CheckBox _popuCheck;
        private Rectangle _line;
        /// <summary>
        /// Set by InitData and read by the click handlers and the Loaded handler; it stays null
        /// when StartPopu returns early.
        /// </summary>
        private NotifyData _data;
        #endregion

        #region 构造函数
        public NotificationPopu()
        {
            _mainBorder = new Border()
            {
                Padding = new Thickness(20, 10, 20, 10)
            };
            _mainDoc = new DockPanel();
            _bottomDoc = new DockPanel();
            _hideTimer = new DispatcherTimer();
            // With Focusable and ShowActivated false the popup appears without taking focus from
            // the window in use, and Topmost keeps it above other windows.
            PopuWin = new PrivotecWindow(false, false);
            PopuWin.Focusable = false;
            PopuWin.Topmost = true;
            PopuWin.ShowActivated = false;
            _imageLab = new System.Windows.Controls.Label()
            {
                Padding = new Thickness(0, 0, 10, 0),
                Width = 60,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Visibility = Visibility.Collapsed
            };
            _titleBlock = new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center
            };
            _messageBlock = new TextBlock()
            {
                TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            _textMore = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // Stays collapsed unless the group type is positive; InitData then shows it with the
            // saved popuWindow value.
            _popuCheck = new CheckBox()
            {
                Content = "弹窗提醒",
                VerticalContentAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Collapsed
            };
            _line = new Rectangle()
            {
                Height = 1,
                Margin = new Thickness(0, 10, 0, 10)
            };
            _textMore.Text = "查看详情>>";
            _textMore.SetForegroundKey(BrushKeys.C2);

            _textMore.MouseEnter += TextMore_MouseEnter;
            _textMore.MouseLeave += TextMore_MouseLeave;
            _textMore.MouseLeftButtonDown += TextMore_MouseLeftButtonDown;

            // The top panel holds the optional image label and the title; the bottom panel stacks
            // the divider line over a row with the checkbox on the left and the details link on
            // the right.
            DockPanel TopPanle = new DockPanel();
            TopPanle.AddChild(_imageLab);
            TopPanle.AddChild(_titleBlock);
            _line.SetResourceReference(Rectangle.FillProperty, BrushKeys.L2);
            _line.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.L2);
            _bottomDoc.AddChild(_line, Dock.Top);

            DockPanel panel = new DockPanel()
            {
                LastChildFill = false
            };
            panel.AddChild(_popuCheck);
            panel.AddChild(_textMore, Dock.Right);
            _bottomDoc.AddChild(panel, Dock.Top);
            // DockPanel gives space in the order children are added: the bottom panel is docked
            // first so it keeps its rows, and the message block, added last, fills the remaining
            // height, where its ellipsis trimming cuts long text.
            _mainDoc.AddChild(_bottomDoc, Dock.Bottom);
            _mainDoc.AddChild(TopPanle, Dock.Top);
            _mainDoc.AddChild(_messageBlock, Dock.Top);

            _hideTimer.Interval = new TimeSpan(0, 0, 10);
            _hideTimer.Tick += HideTimer_Tick;
            PopuWin.MouseEnter += PopuWin_MouseEnter;
            PopuWin.MouseLeave += PopuWin_MouseLeave;
            PopuWin.Closed += PopuWin_Closed;
            PopuWin.BorderThickness = new Thickness(1);
            PopuWin.ResizeMode = ResizeMode.NoResize;
            _mainBorder.Child = _mainDoc;
        }

        /// <summary>
        /// Shared by the details link and, for positive group types, the message block's
        /// PreviewMouseLeftButtonDown. The popup is closed first, then _data and the window owning
        /// the clicked element go to DoClick; a sender that is not a FrameworkElement only closes
        /// the popup.
        /// </summary>
        private void TextMore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _hideTimer.Stop();
            PopuWin.Close();
            if (!(sender is FrameworkElement ele))
                return;
            DoClick(_data, ele.GetOwnerWindow());
        }

        private void TextMore_MouseLeave(object sender, MouseEventArgs e)
        {
            // Copies the title's decorations back, which InitData leaves unset, undoing the
            // underline added on mouse enter.
            _textMore.TextDecorations = _titleBlock.TextDecorations;
            _textMore.Cursor = Cursors.Arrow;
        }

        private void TextMore_MouseEnter(object sender, MouseEventArgs e)
        {
            _textMore.TextDecorations = TextDecorations.Underline;
            _textMore.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Frees a slot for StartPopu; the clamp keeps Count at zero or above.
        /// </summary>
        private void PopuWin_Closed(object sender, EventArgs e)
        {
            Count--;
            if (Count < 0)
            {
                Count = 0;
            }
        }

        /// <summary>
        /// Runs after layout so ActualWidth and ActualHeight are known. For example, a 1920 by 1040
        /// work area and the 380 by 190 window give Left 1540 and Top 850. Starting the timer here
        /// makes the ten seconds count from when the popup is shown.
        /// </summary>
        private void PopuWin_Loaded(object sender, RoutedEventArgs e)
        {
            PopuWin.SetTitleContent(NotificationTypeManager.Instance.GetKeyName(_data.GropuType));
            //获取工作区尺寸
            double width_r = SystemParameters.WorkArea.Width;
            double height_r = SystemParameters.WorkArea.Height;

            PopuWin.Left = width_r - PopuWin.ActualWidth;
            PopuWin.Top = height_r - PopuWin.ActualHeight;
            _hideTimer.Start();
        }

        private void HideTimer_Tick(object sender, EventArgs e)
        {
            _hideTimer.Stop();
            PopuWin.Close();
        }

        private void PopuWin_MouseEnter(object sender, MouseEventArgs e)
        {
            _hideTimer.Stop();
        }

        private void PopuWin_MouseLeave(object sender, MouseEventArgs e)
        {
            // Start after Stop restarts the full ten-second interval, so leaving the window gives
            // a fresh countdown rather than resuming the old one.
            _hideTimer.Start();
        }

        private void Mouse_Enter(object sender, MouseEventArgs e)
        {
            // Hover styling for the message block, attached only for positive group types, where
            // the message is clickable.
            _messageBlock.TextDecorations = TextDecorations.Underline;
            _messageBlock.Cursor = Cursors.Hand;
        }

        private void Mouse_Leave(object sender, MouseEventArgs e)
        {
            _messageBlock.TextDecorations = null;
            _messageBlock.Cursor = Cursors.Arrow;
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// The three-popup limit and the popuWindow setting apply only when IsCount is true. With
        /// IsCount false the popup always shows but still raises Count, taking a slot; for example,
        /// Count 3 with IsCount false gives Count 4 and a shown popup.
        /// </summary>
        public void StartPopu(NotifyData data, bool IsCount = true)
        {
            var popu = NotificationSetManger.Current.GetValue(data.GropuType, "popuWindow");
            if ((Count >= 3 || !popu) && IsCount)
            {
                return;
            }
            Count++;

            InitData(data);
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="data"></param>
        private void InitData(NotifyData data)
        {
            // Keeps its own NotifyData built from the argument, which DoClick, PushCheck_Click and
            // PopuWin_Loaded read later.
            _data = new NotifyData(data);
            // Hooked after _data is set because PopuWin_Loaded reads _data.GropuType for the
            // window title.
            PopuWin.Loaded += PopuWin_Loaded;
            PopuWin.HideMaxAndMinBtn();

            int type = _data.GropuType;
            _titleBlock.Text = _data.Title;
            _messageBlock.Text = _data.Message;
            PopuWin.Width = 380;
            PopuWin.Height = 190;

            _titleBlock.SetForegroundKey(BrushKeys.DataUnchanged);
            _messageBlock.SetForegroundKey(BrushKeys.C2);

            // A malformed URL or a failed load is swallowed and leaves the label without an image;
            // the label stays collapsed unless the type branch below shows it.
            if (!string.IsNullOrEmpty(data.ImgUrl))
            {
                var img = new Image();
                try
                {
                    var bitmap = new BitmapImage(new Uri(data.ImgUrl, UriKind.Absolute));
                    img.Source = bitmap;
                    _imageLab.Content = img;
                }
                catch
                {
                }
            }

            // Positive group types replace any loaded image with the built-in icon, show the
            // checkbox with the saved setting and make the message clickable like the details
            // link.
            if (type > 0)
            {
                _imageLab.Content = new PrivotecIconConst("DrawingGroup.PrivotecPushImg") { Width = 50, Height = 50 };
                _imageLab.Visibility = Visibility.Visible;
                _popuCheck.Visibility = Visibility.Visible;
                _popuCheck.IsChecked = NotificationSetManger.Current.GetValue(type, "popuWindow");

                _messageBlock.MouseEnter += Mouse_Enter;
                _messageBlock.MouseLeave += Mouse_Leave;
                _messageBlock.PreviewMouseLeftButtonDown += TextMore_MouseLeftButtonDown;
                _messageBlock.Margin = new Thickness(0, 10, 0, 0);
                _popuCheck.Click += PushCheck_Click;
            }
            PopuWin.SetShowInTaskbar(false);
            PopuWin.Content = _mainBorder;
            PopuWin.Show();
        }

        /// <summary>
        /// Saves the checkbox as this group's popuWindow setting, which StartPopu checks, so
        /// unchecking it here stops later counted popups of the same group.
        /// </summary>
        private void PushCheck_Click(object sender, RoutedEventArgs e)
        {
            if (!_popuCheck.IsVisible && _data != null && _data.Type > 0)
            {
                return;
            }
            // Writes under GropuType, which is the key the settings rows use.
            NotificationSetManger.Current.SetValue(_data.GropuType, "popuWindow", _popuCheck.IsChecked == true);


        }

        /// <summary>
        /// 独立一个窗口来做,这样可以关闭右侧弹窗
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="ownerWindow"></param>
        private void ShowTextDialog(string title, string message, Window ownerWindow)
        {
            // A separate window centered on its owner, so the full message can be read after the
            // popup closes; the window's bold weight styles the title, and the inner text block
            // resets to normal weight.
            PrivotecWindow pop_window = new PrivotecWindow(true, false);
            pop_window.EnableEscapeQuit();
            pop_window.Width = 500;
            pop_window.Height = 400;
            pop_window.Title = title;
            pop_window.FontWeight = FontWeights.ExtraBold;
            ScrollViewer sview = new ScrollViewer();
            sview.Content = new TextBlock()
            {
                Text = message,
                Padding = new Thickness(10, 0, 10, 0),
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeights.Normal,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            sview.SetForegroundKey(BrushKeys.C2);
            pop_window.Content = sview;
            pop_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pop_window.Owner = ownerWindow;
            pop_window.Loaded += (sender2, e2) =>
            {
                pop_window.SetTitleContent(title);
            };
            pop_window.Closed += (sender3, e3) =>
            {
                pop_window = null;
            };
            pop_window.Show();
            pop_window.Activate();
        }
        /// <summary>
        /// Routes by group type. BettingActivity and PrivotecDonationAlert open web dialogs at
        /// fixed sizes, the first also passing whether Expand1 equals "pt". SystemNews opens the
        /// user center only when the function name is 10002 or 10004 and otherwise does nothing.
        /// Every other type shows the title and message in a text dialog.
        /// </summary>
        private void DoClick(NotifyData data, Window ownerWindow)
        {
            if (data.GropuType.Equals((int)NotificationType.BettingActivity))//打开赛事页面
            {
                ShowWebDialog(data.Url, data.Expand1.Equals("pt"), ownerWindow, 452, 585);
                return;
            }

            if (data.GropuType.Equals((int)NotificationType.PrivotecDonationAlert))
            {
                ShowWebDialog(data.Url, false, ownerWindow, 390, 692);
                return;
            }

            if (data.GropuType.Equals((int)NotificationType.SystemNews))
            {
                FunData Fun = NotifyData.GetFunction(data.Funcation);
                // A missing function or an empty fun_name ends the click with no action.
                if (Fun == null || Fun.fun_name == null || Fun.fun_name.Length == 0)
                {
                    return;
                }
                if (Fun.fun_name == "10002" || Fun.fun_name == "10004")
                {
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokeOpenUserCenter();
                    return;
                }
            }
            else
            {
                ShowTextDialog(data.Title, data.Message, ownerWindow);
            }
        }
        #endregion
    }
}
