/*
 * Builds a menu item whose header is a horizontal row of three fixed-width parts: a header label,
 * a smaller and dimmer tips label, and a lock icon. The constructor builds that row once through
 * InitControl. After that, only the lock icon's visibility can change, through IsShowPay. Font
 * sizes and colours come from theme resource keys rather than fixed values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.Util;
using Flight.BusinessModule;
using Privotec.Interface;
using Privotec.UI.Controls;

namespace Flight.Product
{
    public class PayMenuItem : MenuItem
    {
        private TextBlock _textBlockHeader = new TextBlock() { Width = 52, Margin = new Thickness(4, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
        private TextBlock _textBlockGuest = new TextBlock() { Width = 96, Margin = new Thickness(16, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
        private PrivotecIcon _lockImage = new PrivotecIcon("GeometryGroup.Lock") { Margin = new Thickness(10, 0, 0, 0), Width = 14, Height = 14, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public PayMenuItem(string header, string tips,bool isShowPay = true)
        {
            // Points Style at the resource keyed by typeof(MenuItem), so a MenuItem style in scope
            // also applies to this subclass, whose own type would not match that key.
            this.SetResourceReference( StyleProperty, typeof(MenuItem));
            Header = InitControl(header, tips,isShowPay);
        }

        public bool IsShowPay
        {
            // Reads IsVisible, not Visibility, so it reports false whenever the item is not
            // actually on screen, even right after being set to true.
            get { return _lockImage.IsVisible; }
            set { _lockImage.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private StackPanel InitControl(string header, string tips, bool isShowPay = true)
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            _textBlockHeader.Text = header;
            _textBlockGuest.Text = tips;
            _lockImage.Visibility = isShowPay ? Visibility.Visible : Visibility.Collapsed;

            _textBlockHeader.SetFontSizeKey(FontKeys.Small);
            _textBlockHeader.SetForegroundKey(BrushKeys.C2);
            _textBlockGuest.SetFontSizeKey(FontKeys.Smaller);
            _textBlockGuest.SetForegroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.C2,0.8));

            
            panel.Children.Add(_textBlockHeader);
            panel.Children.Add(_textBlockGuest);
            panel.Children.Add(_lockImage);
            return panel;
        }
    }
}
