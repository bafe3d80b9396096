using Privotec.UI;
using Privotec.UI.StandardWindows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace Flight.Product
{
    /// <summary>
    /// The view of the first-use tip (built in code; it has no .xaml): the title, the text in
    /// three parts (the second one red), a "do not show again" button, and the fade-out
    /// storyboard. It counts down five clock ticks, pausing while the pointer is over it.
    /// </summary>
    public partial class UseTradeTipWindow
    {
        private readonly Storyboard StoryMove = new Storyboard();
        private readonly Run RunPart2 = new Run();

        public UseTradeTipWindow(string tradeType) : base(MessageTipWindowType.InforPushWithBtn)
        {
            _tradeType = tradeType;
            Width = 300;
            Height = 120;
            _windowMargin = 10;
            _disappearTimeSpan = 500;
            DurationTime = 5;
            IsAutoClose = false;
            ShowInTaskbar = false;
            Topmost = true;
            InitWindow();

            RunPart2.Text = ContentPart2;
            var text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 6) };
            text.Inlines.Add(new Run(ContentPart1));
            text.Inlines.Add(RunPart2);
            text.Inlines.Add(new Run(ContentPart3));
            var btnNoTip = new Button { Content = "不再提示", HorizontalAlignment = HorizontalAlignment.Right };
            btnNoTip.Click += btnNoTip_Click;
            var close = new TextBlock { Text = "×", HorizontalAlignment = HorizontalAlignment.Right, Cursor = System.Windows.Input.Cursors.Hand };
            close.MouseLeftButtonUp += IconClose_MouseLeftButtonUp;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(close);
            panel.Children.Add(new TextBlock { Text = Title, FontWeight = FontWeights.Bold });
            panel.Children.Add(text);
            panel.Children.Add(btnNoTip);
            Content = panel;

            Loaded += FirstUseTradeWindow_Loaded;
            MouseEnter += FirstUseTradeWindow_MouseEnter;
            MouseLeave += FirstUseTradeWindow_MouseLeave;
        }

        /// <summary>
        /// The text after the red part.
        /// </summary>
        public string ContentPart3 { get; set; } = string.Empty;
    }
}
