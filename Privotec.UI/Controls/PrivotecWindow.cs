using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// The platform's window: borderless, with its own caption bar (title, minimize, maximize and
    /// close buttons) above the content. Options: a shadow border, a fixed size, dragging by any
    /// point, Esc closing it.
    /// </summary>
    public class PrivotecWindow : Window
    {
        private readonly ContentPresenter body = new ContentPresenter();
        private bool settingFrame;

        /// <summary>
        /// Raised with a line the windows want logged.
        /// </summary>
        public static event Action<string> PrintLogEvent;

        public PrivotecWindow() : this(false, false)
        {
        }

        public PrivotecWindow(bool isUseShadow, bool isFixSize)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = isFixSize ? ResizeMode.NoResize : ResizeMode.CanResize;
            SetResourceReference(BackgroundProperty, BrushKeys.F1);
            SetResourceReference(ForegroundProperty, BrushKeys.C1);
            SetResourceReference(BorderBrushProperty, BrushKeys.L2);
            BorderThickness = new Thickness(1);
            CaptionBar = new CaptionBar();
            CaptionBar.MouseLeftButtonDown += (s, e) => DragMoveSafe(e);
            if (isUseShadow)
            {
                Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 8, ShadowDepth = 0, Opacity = 0.4 };
            }
            var frame = new DockPanel();
            DockPanel.SetDock(CaptionBar, Dock.Top);
            frame.Children.Add(CaptionBar);
            frame.Children.Add(body);
            settingFrame = true;
            Content = frame;
            settingFrame = false;
        }

        public CaptionBar CaptionBar { get; }

        /// <summary>
        /// The caption bar's title text.
        /// </summary>
        public string title
        {
            get => CaptionBar.Title.Text;
            set => SetTitleContent(value);
        }

        public Button MinimizeButton => CaptionBar.SystemButtons.MinimizeButton;

        public Button MaximizeButton => CaptionBar.SystemButtons.MaximizeButton;

        public Button CloseButton => CaptionBar.SystemButtons.CloseButton;

        /// <summary>
        /// Shows the logo and puts the application in the tray (SystemButtonGroup.notifyicon);
        /// double-clicking the tray icon brings this window back.
        /// </summary>
        public void init_notifyicon()
        {
            CaptionBar.logo_image_box.Visibility = Visibility.Visible;
            SystemButtonGroup.notifyicon?.Dispose();
            SystemButtonGroup.notifyicon = new System.Windows.Forms.NotifyIcon
            {
                Text = Title,
                Icon = System.Drawing.SystemIcons.Application,
                Visible = true,
            };
            SystemButtonGroup.notifyicon.DoubleClick += (s, e) =>
            {
                SetShowInTaskbar(true);
                Show();
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
                Activate();
            };
            Closed += (s, e) => SystemButtonGroup.notifyicon?.Dispose();
        }

        /// <summary>
        /// Shows the title bar's content (a string as the title text).
        /// </summary>
        public void SetTitleContent(object content)
        {
            CaptionBar.SetContent(content);
            if (content is string text)
            {
                Title = text;
            }
        }

        /// <summary>
        /// Shows the string resource <paramref name="titleKey"/> as the title.
        /// </summary>
        public void SetTitleContentByKey(string titleKey)
        {
            CaptionBar.Title.SetResourceReference(TextBlock.TextProperty, titleKey);
        }

        public void HideCaptionBar()
        {
            CaptionBar.Visibility = Visibility.Collapsed;
        }

        public void HideMInBtn()
        {
            MinimizeButton.Visibility = Visibility.Collapsed;
        }

        public void HideMaxBtn()
        {
            MaximizeButton.Visibility = Visibility.Collapsed;
        }

        public void HideMaxAndMinBtn()
        {
            MinimizeButton.Visibility = Visibility.Collapsed;
            MaximizeButton.Visibility = Visibility.Collapsed;
        }

        public void SetShowInTaskbar(bool showInTaskbar)
        {
            ShowInTaskbar = showInTaskbar;
        }

        /// <summary>
        /// The window can be dragged by any point of it, not only its caption bar.
        /// </summary>
        public void EnableDragging()
        {
            MouseLeftButtonDown += (s, e) => DragMoveSafe(e);
        }

        /// <summary>
        /// The window that holds <paramref name="element"/>, or null.
        /// </summary>
        public static Window GetParentWindow(DependencyObject element)
        {
            return element == null ? null : Window.GetWindow(element);
        }

        /// <summary>
        /// The element put in the title bar takes mouse clicks (it is hit-test visible).
        /// </summary>
        public static void SetCanHitInTitle(UIElement element)
        {
            element.IsHitTestVisible = true;
        }

        /// <summary>
        /// Disposes every element under <paramref name="root"/> (itself included) that is IDisposable.
        /// </summary>
        public static void DisposeAllInWidget(DependencyObject root)
        {
            if (root == null)
            {
                return;
            }
            var count = VisualTreeHelper.GetChildrenCount(root);
            for (var i = 0; i < count; i++)
            {
                DisposeAllInWidget(VisualTreeHelper.GetChild(root, i));
            }
            (root as IDisposable)?.Dispose();
        }

        /// <summary>
        /// The caller's content goes under the caption bar.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            if (settingFrame || newContent == null || newContent is DockPanel panel && panel.Children.Contains(CaptionBar))
            {
                base.OnContentChanged(oldContent, newContent);
                return;
            }
            var frame = (DockPanel)oldContent;
            body.Content = newContent;
            Content = frame;
        }

        /// <summary>
        /// Raised when Esc is pressed in the window; the handler decides how the window closes.
        /// </summary>
        public event EventHandler EscCloseWindowEvent;

        /// <summary>
        /// The window no longer moves when dragged by its title bar or body.
        /// </summary>
        public void DisableDragging()
        {
            draggingDisabled = true;
        }

        private bool draggingDisabled;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape && EscCloseWindowEvent != null)
            {
                e.Handled = true;
                EscCloseWindowEvent(this, EventArgs.Empty);
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        private void DragMoveSafe(MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed && !draggingDisabled)
            {
                try
                {
                    DragMove();
                }
                catch (InvalidOperationException)
                {
                    // DragMove throws when the button was released before it ran.
                }
            }
        }
    }
}
