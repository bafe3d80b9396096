using Flight.Sdk;
using Privotec.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// The body of the order confirmation dialog: the action asked about and the order's lines
    /// (contract, price, side, open or close, lots, then any further lines such as the auto stop
    /// spreads). ConfigureKey is the setting that "don't ask again" turns off.
    /// </summary>
    public class TradeActionControl : UserControl
    {
        private static readonly string[] Labels = { "合约", "价格", "买卖", "开平", "手数" };

        public TradeActionControl(string action, List<string> messages)
        {
            var panel = new StackPanel { Margin = new Thickness(20, 10, 20, 10) };
            var title = new TextBlock { Text = $"确认{action}？", Margin = new Thickness(0, 0, 0, 8) };
            title.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            panel.Children.Add(title);
            for (int i = 0; i < (messages?.Count ?? 0); i++)
            {
                var line = new TextBlock { Text = i < Labels.Length ? $"{Labels[i]}：{messages[i]}" : messages[i], Margin = new Thickness(0, 2, 0, 2) };
                line.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
                panel.Children.Add(line);
            }
            Content = panel;
        }

        public string ConfigureKey => ConfigureKeys.OrderConfirm;
    }
}
