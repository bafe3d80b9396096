/*
 * Builds one row of a notification list as a WPF user control: a type icon, a two-line title and
 * message block, a thin divider, and a time label with a remove button that shows on hover. The
 * constructor sets GropuType before calling MakeContent, because the setter picks the icon and
 * MakeContent uses the same group number to choose what a click on the text does. A click opens a
 * function jump, a shared text dialog or a web dialog of a fixed size, and each click also sends
 * the same tracking action. Pressing remove slides the row right by its own width; when the slide
 * ends, the row hides, its data is removed from NotificationManager and the caller's handler runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Cbas;
using Jalsavan.Sdk;
using Privotec.Sdk.ModuleModel;
using System.Windows.Media.Imaging;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    public partial class NotificationBlockItem : UserControl
    {
        /// <summary>
        /// The order of steps matters: TypeImg must exist before GropuType is assigned, because the
        /// setter writes to it, and GropuType must be set before MakeContent reads it.
        /// removehandler may be null, since the completion handler checks it.
        /// </summary>
        public NotificationBlockItem(NotifyData data, RoutedEventHandler removehandler)
        {
            MainDoc = new DockPanel();
            TimeBlock = new TextLabel() { VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 15, 0) };
            TypeImg = new PrivotecIconConst() { Width = 30, Height = 30, VerticalAlignment = VerticalAlignment.Top };
            MessageBlock = new TextBlock() { VerticalAlignment= VerticalAlignment.Center, TextWrapping= TextWrapping.NoWrap };
            // Holds -1 only until the GropuType setter below stores the group from data.
            _GropuType = -1;
            this.Padding = new Thickness(15, 5, 0, 5);
            this.data = data;
            this.RemoveItemHandler = removehandler;
            this.GropuType = data.GropuType;
            Rectangle split1 = new Rectangle() { Width = 1, Stretch = Stretch.Fill, Margin = new Thickness(5, 0, 5, 0) };
            split1.SetResourceReference(Rectangle.FillProperty, BrushKeys.F1);
            split1.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.F1);

            // Children dock left in this order: icon, title and message, divider, then the grid
            // that holds the time and the remove button.
            MainDoc.AddChild(TypeImg, Dock.Left);
            MainDoc.AddChild(MakeContent(data), Dock.Left);
            MainDoc.AddChild(split1, Dock.Left);



            Grid gd = new Grid();
            PrivotecIcon icon = new PrivotecIcon("GeometryGroup.NotifDelete")
            {
                SizePattern = IconSizePattern.Default
            };
            double scleval = 5;
            // The remove button's right margin is this theme width plus one; for example, a value
            // of 17 gives a right margin of 18.
            scleval = Theme.Doubles["ScrollBar.Width"];
            Label RemoveLab = new Label()
                              {
                                  Width = 12,
                                  Height = 12,
                                  VerticalAlignment = VerticalAlignment.Top,
                                  HorizontalAlignment = HorizontalAlignment.Right,
                                  Content = icon,
                                  Visibility = Visibility.Collapsed,
                                  Margin = new Thickness(0, 0, scleval + 1, 0)
                              };
            // TimeBlock and RemoveLab share one grid cell, so the small button sits over the time
            // at the top right.
            gd.Children.Add(this.TimeBlock);
            gd.Children.Add(RemoveLab);

            MainDoc.AddChild(gd, Dock.Left);







            // Captured so that MouseLeave can put back the cursor that was set before the hover.
            Cursor OldCursor = this.Cursor;

            // The time text is rebuilt each time the row becomes visible, and it is compared with
            // the server date, not the local clock. A notice from today at 14:05 shows "14:05";
            // one from an earlier day, such as 7 March, shows "03-07".
            this.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (data.Time.Date.CompareTo(DateTimeService.ServerTime.Date) == 0)
                    {
                        this.TimeBlock.Text = data.Time.ToString("HH:mm");
                    }
                    else
                    {
                        this.TimeBlock.Text = data.Time.ToString("MM-dd");
                    }
                }
            };
            // Highlights the row and reveals the remove button only while the pointer is over it;
            // MouseLeave undoes all three changes.
            this.MouseEnter += (sender, e) =>
                {
                    this.SetBackgroundKey(BrushKeys.F3);
                    this.Cursor = Cursors.Hand;
                    RemoveLab.Visibility = Visibility.Visible;
                    e.Handled = true;
                };
            this.MouseLeave += (sender, e) =>
                {
                    this.SetBackgroundKey(BrushKeys.Transparent);
                    this.Cursor = OldCursor;
                    RemoveLab.Visibility = Visibility.Collapsed;
                    e.Handled = true;
                };
            // X starts at 0; only the remove animation moves it.
            TranslateTransform transform = new TranslateTransform() { X = 0 };

            this.RenderTransform = transform;

            // Slides the row from X 0 to its current ActualWidth, so a row 400 wide moves 400 to
            // the right and out of view. Each press attaches the completion handler to the
            // animation it just got, and that handler detaches itself.
            RemoveLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                TransDoubleAnimation = AnimationCacheHelper.GetDoubleAnimation(0, this.ActualWidth, 200, false);
                TransDoubleAnimation.Completed += TransDoubleAnimationComplete;
                transform.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimation);
            };

            this.SetBackgroundKey(BrushKeys.Transparent);
            this.Content = MainDoc;
        }
        /// <summary>
        /// Detaches itself first so it runs once for this subscription. Hidden, unlike Collapsed,
        /// keeps the row's layout space until the caller's handler deals with the row.
        /// </summary>
        private void TransDoubleAnimationComplete(object obj, EventArgs e)
        {
            TransDoubleAnimation.Completed -= TransDoubleAnimationComplete;
            this.Visibility = Visibility.Hidden;
            NotificationManager.Current.RemoveItemData(data);
            if (RemoveItemHandler != null)
            {
                RemoveItemHandler(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Returns a grid 250 wide with two auto-height rows: the title in row 0 and the message in
        /// row 1. Every branch sets the same texts and differs only in the click action. Groups 8
        /// and 11 call DoClick, group 9 opens the text dialog, group 14 opens a web dialog with no
        /// size given, group 13 opens one 452 by 585, and any other group opens one 950 by 700.
        /// </summary>
        private UIElement MakeContent(NotifyData data)
        {
            Grid gd = new Grid() { VerticalAlignment = VerticalAlignment.Center, Width = 250 };

            for (int ind = 0; ind < 2; ind++)
            {
                RowDefinition rd = new RowDefinition() { Height = GridLength.Auto };
                gd.RowDefinitions.Add(rd);
            }

            TextBlock title = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
            // The message text takes its colour from the theme key C2; the title keeps the
            // default.
            MessageBlock.SetForegroundKey(BrushKeys.C2);

            Grid.SetRow(title, 0);
            Grid.SetRow(this.MessageBlock, 1);

            // The handlers attach to the whole grid as preview events, so a click on either the
            // title or the message triggers them.
            if ((GropuType.Equals(8) || (GropuType.Equals(11))))
            {
                title.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                gd.Children.Add(title);
                gd.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    this.DoClick(data);
                    // Every branch sends this same tracking action after its own action. The type
                    // key name is read from GropuType when the click happens.
                    CbasControl.SendActionAnywhere(24976, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "列表查看", NotificationTypeManager.Instance.GetKeyName(GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(9))
            {
                title.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                gd.Children.Add(title);
                gd.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    this.OnShowTextDialog(data.Title, data.Message);
                    CbasControl.SendActionAnywhere(24976, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "列表查看", NotificationTypeManager.Instance.GetKeyName(GropuType), "消息中心");
                };
            }
            else if (GropuType.Equals(14))
            {
                title.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                gd.Children.Add(title);
                gd.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    this.OnShowWebDialog(data.Url, false);
                    CbasControl.SendActionAnywhere(24976, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "列表查看", NotificationTypeManager.Instance.GetKeyName(GropuType), "消息中心");
                };
            }
          
            else if (GropuType.Equals(13))
            {
                title.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                gd.Children.Add(title);
                gd.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    //点标题弹出通知弹窗,严格根据后台传递过来的参数
                    this.OnShowWebDialog(data.Url, data.Expand1.Equals("pt"), 452, 585);

                    CbasControl.SendActionAnywhere(24976, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "列表查看", NotificationTypeManager.Instance.GetKeyName(GropuType), "消息中心");
                };
            }
            else
            {
                title.Text = data.Title;
                this.MessageBlock.Text = data.Message;
                gd.Children.Add(title);
                gd.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    //点标题弹出通知弹窗,严格根据后台传递过来的参数
                    this.OnShowWebDialog(data.Url, data.Expand1.Equals("pt"), 950, 700);

                    CbasControl.SendActionAnywhere(24976, PageNames.GlobalPage, CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.None, null, "列表查看", NotificationTypeManager.Instance.GetKeyName(GropuType), "消息中心");
                };
            }
            // Added after the branches so the message is always the second child and sits in row 1
            // whatever the group.
            gd.Children.Add(this.MessageBlock);
            return gd;
        }

        ///文本弹出的窗口
        private void OnShowTextDialog(string title, string message)
        {
            // The first call builds, shows and activates the shared window, and sets its title
            // once the window has loaded. Later calls, while the window is still open, only change
            // its title and text. The Closed handler clears the field, so the next call builds a
            // new window.
            if (popWindow == null)
            {
                popWindow = new PrivotecWindow(true, false);
                popWindow.EnableEscapeQuit();
                popWindow.Width = 500;
                popWindow.Height = 400;
                popWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                popWindow.Owner = this.GetOwnerWindow();
                popWindow.FontWeight = FontWeights.ExtraBold;
                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.Content = new TextBlock()
                {
                    Padding = new Thickness(10, 0, 10, 0),
                    TextWrapping = TextWrapping.Wrap,
                    FontWeight = FontWeights.Normal,
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                scrollViewer.SetForegroundKey(BrushKeys.C2);
                popWindow.Content = scrollViewer;
                popWindow.Loaded += (sender2, e2) =>
                {
                    popWindow.SetTitleContent(title);
                };
                popWindow.Closed += (sender3, e3) =>
                {
                    popWindow = null;
                };
                popWindow.Show();
                popWindow.Activate();
            }
            else
            {
                popWindow.SetTitleContent(title);
            }
            // The message goes into the TextBlock inside the ScrollViewer created above, so the
            // window content must keep that ScrollViewer and TextBlock layout.
            popWindow.Title = title;
            (((popWindow.Content as ScrollViewer).Content) as TextBlock).Text = message;
        }
        /// <summary>
        /// Static, so every row shares one text dialog and at most one is open at a time.
        /// </summary>
        private static PrivotecWindow popWindow = null;

        ///点击跳转
        private void DoClick(NotifyData data)
        {
            // An empty Funcation opens Url in a 950 by 700 web dialog. Otherwise the function is
            // parsed and its fun_name decides the action: "rjgx" runs the update check, "10002" or
            // "10004" opens the user centre, and any other name does nothing.
            if (string.IsNullOrEmpty(data.Funcation))
            {//网页
                OnShowWebDialog(data.Url, false, 950, 700);
            }
            else
            {//功能
                FunData fun = NotifyData.GetFunction(data.Funcation);
                if (fun.fun_name == "rjgx")
                    LauncherManager.CheckUpdate();
                if (fun.fun_name == "10002" || fun.fun_name == "10004")
                {
                    Jalsavan.Sdk.AppService.ConsoleEvent.InvokeOpenUserCenter();
                }
            }
        }


        protected int _GropuType;
        /// <summary>
        /// A Face icon is set by resource key. Any other icon value is treated as a file path and
        /// loaded as a relative Uri only if the file exists. An unknown group leaves the icon as it
        /// was, but the margin is always applied. Setting the group later does not rebuild the
        /// click handlers made by MakeContent.
        /// </summary>
        public int GropuType { get { return this._GropuType; } set { this._GropuType = value;
                NotificationTypeItem info = NotificationTypeManager.Instance.GetIconInfo(value);
                if (info != null)
                {
                    if (info.IconType == IconType.Face)
                    {
                        TypeImg.ResourceKey = info.IconValue;
                    }
                    else if (System.IO.File.Exists(info.IconValue))
                    {
                        TypeImg.Source = new BitmapImage(new Uri(info.IconValue, UriKind.Relative));
                    }
                }
                TypeImg.Margin = new Thickness(0, 5, 5, 0);
            } }
        /// <summary>
        /// Created in the constructor and placed in row 1 of the grid that MakeContent builds.
        /// </summary>
        public TextBlock MessageBlock;
       private DoubleAnimation TransDoubleAnimation { get; set; }
                #region UI
         private DockPanel MainDoc { get; set; }
                private TextLabel TimeBlock { get; set; }
                private PrivotecIconConst TypeImg { get; set; }

        #endregion

        #region Members

        /// <summary>
        /// Kept so the completion handler can remove this notification from NotificationManager.
        /// </summary>
        public NotifyData data;

        #endregion

        #region Member handler

        #region events
        protected CompositeControl.WebIntegration.CefWPFBrowser cefWinform = null;
        /// <summary>
        /// Called after the slide-out, with this row as the sender.
        /// </summary>
        protected RoutedEventHandler RemoveItemHandler;
        #endregion
        #endregion
    }
}
