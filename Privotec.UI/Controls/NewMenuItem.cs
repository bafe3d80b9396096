using System.Windows;
using System.Windows.Controls;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// A menu item that can mark itself new: ShowNewTips shows a "NEW" badge beside its header.
    /// </summary>
    public class NewMenuItem : MenuItem
    {
        private readonly TextBlock badge = new TextBlock { Text = "NEW", Margin = new Thickness(6, 0, 0, 0), FontSize = 9, Visibility = Visibility.Collapsed };

        public NewMenuItem()
        {
            badge.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Red6);
            Icon = null;
        }

        public Visibility ShowNewTips
        {
            get => badge.Visibility;
            set => badge.Visibility = value;
        }

        protected override void OnHeaderChanged(object oldHeader, object newHeader)
        {
            base.OnHeaderChanged(oldHeader, newHeader);
            if (newHeader is string text)
            {
                var panel = new StackPanel { Orientation = Orientation.Horizontal };
                panel.Children.Add(new TextBlock { Text = text });
                (badge.Parent as Panel)?.Children.Remove(badge);
                panel.Children.Add(badge);
                Header = panel;
            }
        }
    }
}
