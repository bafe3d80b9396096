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
            MinimizeButton = MakeSystemButton("—", (s, e) => WindowState = WindowState.Minimized);
            MaximizeButton = MakeSystemButton("□", (s, e) => WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized);
            CloseButton = MakeSystemButton("✕", (s, e) => Close());
            CaptionBar.ButtonDock.Children.Add(CloseButton);
            CaptionBar.ButtonDock.Children.Add(MaximizeButton);
            CaptionBar.ButtonDock.Children.Add(MinimizeButton);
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

        public Button MinimizeButton { get; }

        public Button MaximizeButton { get; }

        public Button CloseButton { get; }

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
        /// Esc closes the window.
        /// </summary>
        public void EnableEscapeQuit()
        {
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    Close();
                }
            };
        }

        /// <summary>
        /// The window that holds <paramref name="element"/>, or null.
        /// </summary>
        public static Window GetParentWindow(DependencyObject element)
        {
            return element == null ? null : Window.GetWindow(element);
        }

        /// <summary>
        /// The elements inside a caption bar's content take mouse clicks (they are hit-test visible).
        /// </summary>
        public static void SetCanHitInTitle(CaptionBar captionBar)
        {
            captionBar.IsHitTestVisible = true;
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

        private Button MakeSystemButton(string glyph, RoutedEventHandler click)
        {
            var button = new WindowButton { Content = glyph, Width = 32 };
            DockPanel.SetDock(button, Dock.Right);
            button.Click += click;
            return button;
        }

        private void DragMoveSafe(MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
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
