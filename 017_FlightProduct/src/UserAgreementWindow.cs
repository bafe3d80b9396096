using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Privotec.CompositeControl;

namespace Flight.Product
{
    /// <summary>
    /// The risk disclosure of stock-option trading, shown before the first stock-option login and
    /// signed once on this machine: agreeing records the signature
    /// (users\StockOptionUserAgreement.txt) and closes with DialogResult true; declining closes
    /// with false, and the login does not go on.
    /// </summary>
    public class UserAgreementWindow : TradeWindow
    {
        private static string SignedFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "StockOptionUserAgreement.txt");

        public UserAgreementWindow() : base(false)
        {
            Width = 460;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SetTitleContent("股票期权交易风险揭示");
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            buttons.Children.Add(MakeButton("同意", true));
            buttons.Children.Add(MakeButton("不同意", false));
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = "股票期权交易具有杠杆性、跨期性、联动性和高风险性等特点，价格波动可能使您在短时间内遭受全部保证金乃至更大的损失。委托与成交结果以交易柜台为准。请在充分了解上述风险后确认是否继续。", TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(buttons);
            Content = panel;
        }

        public static bool HasSigned() => File.Exists(SignedFile);

        private Button MakeButton(string text, bool agree)
        {
            var button = new Button { Content = text, MinWidth = 72, Margin = new Thickness(8, 0, 0, 0) };
            button.Click += (s, e) =>
            {
                if (agree)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(SignedFile));
                    File.WriteAllText(SignedFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                DialogResult = agree;
            };
            return button;
        }
    }
}
