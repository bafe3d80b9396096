using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privotec.UI.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A round button of the other ways to sign in (QQ, WeChat, Weibo, SMS, guest): the logo in its
    /// brush on a round background that takes the hover brush under the mouse, with the way's
    /// name as tooltip. The owner handles MouseLeftButtonDown.
    /// </summary>
    public class OtherLoginButton : Border
    {
        public OtherLoginButton(string geometryKey, string backgroundKey, string hoverBackgroundKey, string iconBrushKey, string toolTip)
        {
            Width = Height = 32;
            CornerRadius = new CornerRadius(16);
            Cursor = Cursors.Hand;
            ToolTip = toolTip;
            HorizontalAlignment = HorizontalAlignment.Center;
            SetResourceReference(BackgroundProperty, backgroundKey);
            MouseEnter += (s, e) => SetResourceReference(BackgroundProperty, hoverBackgroundKey);
            MouseLeave += (s, e) => SetResourceReference(BackgroundProperty, backgroundKey);
            Child = new PrivotecIcon(geometryKey, iconBrushKey, iconBrushKey)
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
        }
    }
}
