using Flight.Base;
using Flight.Product.Controls;
using Flight.Sdk;
using Jalsavan.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    /// <summary>
    /// Settings page of the mouse (旋风) order ladder: the price skip between rows and whether the
    /// ladder shows volume changes and order tips, stored in MouseOrderConfigModel through the
    /// config accessor, which the ladder reads and follows.
    /// </summary>
    public class MouseOrderSettingWidget : Widget
    {
        private static readonly int[] Skips = { 1, 2, 3, 5, 10 };

        private readonly ComboBox _cmbSkip = new ComboBox { Width = 80, Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly CheckBox _cbShowNumber = new CheckBox { Content = "显示挂单量变化", Margin = new Thickness(0, 16, 0, 0) };
        private readonly CheckBox _cbShowTips = new CheckBox { Content = "下单后弹出提示", Margin = new Thickness(0, 16, 0, 0) };

        public MouseOrderSettingWidget()
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.SetBackgroundKey(BrushKeys.F1);
            foreach (var skip in Skips)
                _cmbSkip.Items.Add(skip);

            var skipPanel = new StackPanel { Orientation = Orientation.Horizontal };
            skipPanel.Children.Add(new TextBlock { Text = "价格跳档(最小变动价位的倍数)", VerticalAlignment = VerticalAlignment.Center });
            skipPanel.Children.Add(_cmbSkip);
            var stackMain = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(24, 24, 0, 0) };
            stackMain.Children.Add(skipPanel);
            stackMain.Children.Add(_cbShowNumber);
            stackMain.Children.Add(_cbShowTips);
            Content = stackMain;

            Refresh();
            // Attached after the stored values are shown, so loading them writes nothing back.
            _cmbSkip.SelectionChanged += (s, e) =>
            {
                if (_cmbSkip.SelectedItem is int skip)
                    AppService.ConfigAccessor.SetProperty<MouseOrderConfigModel, int>(m => m.MouseOrderSkip, skip);
            };
            _cbShowNumber.Click += (s, e) => AppService.ConfigAccessor.SetProperty<MouseOrderConfigModel, bool>(m => m.MouseOrderIsShowNumber, _cbShowNumber.IsChecked == true);
            _cbShowTips.Click += (s, e) => AppService.ConfigAccessor.SetProperty<MouseOrderConfigModel, bool>(m => m.MouseOrderIsShowTips, _cbShowTips.IsChecked == true);
        }

        /// <summary>
        /// Shows the stored values; a skip not offered in the list is added to it.
        /// </summary>
        public void Refresh()
        {
            int skip = AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, int>(m => m.MouseOrderSkip);
            if (!_cmbSkip.Items.Contains(skip))
                _cmbSkip.Items.Add(skip);
            _cmbSkip.SelectedItem = skip;
            _cbShowNumber.IsChecked = AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, bool>(m => m.MouseOrderIsShowNumber);
            _cbShowTips.IsChecked = AppService.ConfigAccessor.GetProperty<MouseOrderConfigModel, bool>(m => m.MouseOrderIsShowTips);
        }
    }
}
