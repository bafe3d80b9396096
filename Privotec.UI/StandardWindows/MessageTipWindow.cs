using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Privotec.UI.Controls;

namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// A tip or pushed message: a title, a text (ContentPart1) with an optional link (ContentPart2)
    /// and an optional action button (LeftButtonText), laid out as its MessageTipWindowType says.
    /// The tip types close by themselves after DurationTime seconds.
    /// </summary>
    public class MessageTipWindow : StandardWindow
    {
        private readonly TextBlock titleBlock = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 360 };
        private readonly Button actionButton = new OkButton();
        private string contentPart1 = string.Empty;
        private string contentPart2 = string.Empty;

        public MessageTipWindow(MessageTipWindowType type = MessageTipWindowType.OnlyTextContent_Default, MessageTipWindowViewModel viewModel = null)
        {
            MessageTipWindowType = type;
            ViewModel = viewModel;
            if (viewModel != null)
            {
                Title = viewModel.Title;
                DurationTime = viewModel.DurationTime;
                IsAutoClose = viewModel.IsAutoClose;
            }
            else
            {
                IsAutoClose = type == MessageTipWindowType.TipWindow || type == MessageTipWindowType.TipReminder;
                DurationTime = 3;
            }
            titleBlock.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(Title)) { Source = this });
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
            actionButton.Click += (s, e) => Close(StandardDialogResult.Left);
            actionButton.Margin = new Thickness(0, 8, 0, 0);
            actionButton.HorizontalAlignment = HorizontalAlignment.Right;
            var hasButton = type == MessageTipWindowType.OnlyTextContent_Default || type == MessageTipWindowType.InforPushWithBtn;
            actionButton.Visibility = hasButton ? Visibility.Visible : Visibility.Collapsed;
            textBlock.Visibility = type == MessageTipWindowType.OnlyHeader_NoUrl ? Visibility.Collapsed : Visibility.Visible;
            titleBlock.Visibility = type == MessageTipWindowType.OnlyTextContent_Default || type == MessageTipWindowType.OnlyTextContent_NoActionButton ? Visibility.Collapsed : Visibility.Visible;
            var iconClose = new TextBlock { Text = "×", HorizontalAlignment = HorizontalAlignment.Right, Cursor = System.Windows.Input.Cursors.Hand };
            iconClose.MouseLeftButtonUp += IconClose_MouseLeftButtonUp;
            var panel = new StackPanel { Margin = new Thickness(16), MinWidth = 240 };
            panel.Children.Add(iconClose);
            panel.Children.Add(titleBlock);
            panel.Children.Add(textBlock);
            panel.Children.Add(actionButton);
            Content = panel;
        }

        /// <summary>
        /// The layout and view model the window was made with (a copy can be made from them).
        /// </summary>
        public MessageTipWindowType MessageTipWindowType { get; }

        public MessageTipWindowViewModel ViewModel { get; }

        public string ContentPart1
        {
            get => contentPart1;
            set
            {
                contentPart1 = value ?? string.Empty;
                UpdateText();
            }
        }

        /// <summary>
        /// The link text, shown after ContentPart1.
        /// </summary>
        public string ContentPart2
        {
            get => contentPart2;
            set
            {
                contentPart2 = value ?? string.Empty;
                UpdateText();
            }
        }

        public HyperlinkLocation HyperlinkLocation { get; set; } = HyperlinkLocation.LastRight;

        /// <summary>
        /// The action button (a tip hooks its own handler on it).
        /// </summary>
        public Button BtnLeft => actionButton;

        /// <summary>
        /// The action button's text; a tip given one shows the button whatever its layout (the
        /// buy/sell mark guide's 一键开启).
        /// </summary>
        public string LeftButtonText
        {
            get => actionButton.Content as string;
            set
            {
                actionButton.Content = value;
                if (!string.IsNullOrEmpty(value))
                {
                    actionButton.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Seconds left before the window closes by itself (IsAutoClose).
        /// </summary>
        public int DurationTime { get; set; }

        public bool IsAutoClose { get; set; }

        public override string ContentText
        {
            get => ContentPart1;
            set => ContentPart1 = value;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            if (!IsAutoClose)
            {
                return;
            }
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, args) =>
            {
                if (DurationTime > 0)
                {
                    DurationTime--;
                    return;
                }
                timer.Stop();
                Close();
            };
            timer.Start();
        }

        /// <summary>
        /// The close icon; a derived tip may close its own way.
        /// </summary>
        protected virtual void IconClose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close(StandardDialogResult.Close);
        }

        private void UpdateText()
        {
            textBlock.Inlines.Clear();
            textBlock.Inlines.Add(new Run(contentPart1));
            if (contentPart2.Length > 0)
            {
                var link = new Hyperlink(new Run(contentPart2));
                link.SetResourceReference(TextElement.ForegroundProperty, BrushKeys.Blue6);
                textBlock.Inlines.Add(new Run(" "));
                textBlock.Inlines.Add(link);
            }
        }
    }
}
