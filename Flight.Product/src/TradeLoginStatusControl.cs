/*
 * Shows one icon for a login state: a red fail icon, a green success icon, or a spinning connect
 * icon. MuiltTradeLoginStatus is the input, and each change clears the panel and adds the icon for
 * its ConnectStatus value. The connect icon spins through a RotateTransform driven by a one-second
 * 0-to-360 animation that repeats forever. ConnectStatus holds the integer state codes this
 * control and the label control compare against.
 */
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.Interface;
using Privotec.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;
using System.Windows.Media;
using Privotec.UI.Controls;
using System.Windows.Media.Animation;
namespace Flight.Product
{
    public class TradeLoginStatusControl : StackPanel
    {
        /// <summary>
        /// The default of 0 equals ConnectStatus.LoginFailed, which matches the fail icon the
        /// constructor adds.
        /// </summary>
        public static readonly DependencyProperty MuiltTradeLoginStatusProperty = DependencyProperty.Register("MuiltTradeLoginStatus", typeof(int), typeof(TradeLoginStatusControl), new PropertyMetadata(default(int), OnMuiltTradeLoginStatusChanged));

        public int MuiltTradeLoginStatus
        {
            get { return (int)GetValue(MuiltTradeLoginStatusProperty); }
            set { SetValue(MuiltTradeLoginStatusProperty, value); }
        }

        private static void OnMuiltTradeLoginStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TradeLoginStatusControl control)
            {
                control.UpdateOnMuiltTradeLoginStatusChanged();
            }
        }

        PrivotecIcon _privotecIconLoginSuncess = new PrivotecIcon("GeometryGroup.LoginSuccess", BrushKeys.Green6, BrushKeys.Green6)
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            SizePattern = IconSizePattern.LayoutRoot
        };

        PrivotecIcon _privotecIconLoginFail = new PrivotecIcon("GeometryGroup.LoginFail", BrushKeys.Red6, BrushKeys.Red6)
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            SizePattern = IconSizePattern.LayoutRoot
        };

        PrivotecIcon _privotecIconLoginConect = new PrivotecIcon("GeometryGroup.Connect", BrushKeys.C2, BrushKeys.C2)
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            SizePattern = IconSizePattern.LayoutRoot
        };

        DoubleAnimation doubleAnimation;

        readonly RotateTransform _rotateTransform = new RotateTransform();
        public TradeLoginStatusControl()
        {
            // The fail icon is added directly because the default 0 raises no change callback.
            this.Children.Add(_privotecIconLoginFail);

            CreateDoubleAnimation();
            _privotecIconLoginConect.RenderTransform = _rotateTransform;
            _privotecIconLoginConect.RenderTransformOrigin = new Point(0.5, 0.5);
            // The animation runs on the shared transform from construction, before the connect
            // icon is ever shown.
            _rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
        }

        private void CreateDoubleAnimation()
        {
            doubleAnimation =
               new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
            doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
        }
        private void UpdateOnMuiltTradeLoginStatusChanged()
        {
            // Only one icon is shown at a time. Values other than 1 and 2, such as 0 or -1, show
            // the fail icon.
            this.Children.Clear();

            if (MuiltTradeLoginStatus == Flight.Product.ConnectStatus.Connect)
            {
                this.Children.Add(_privotecIconLoginConect);
                // Because the animation sets From to 0, each switch to Connect restarts the spin
                // from 0.
                _rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
            }
            else if(MuiltTradeLoginStatus == Flight.Product.ConnectStatus.LoginSuccess)
            {
                this.Children.Add(_privotecIconLoginSuncess);
            }
            else
            {
                this.Children.Add(_privotecIconLoginFail);
            }
        }
    }

    /// <summary>
    /// These are int constants rather than an enum, so the int status properties in both controls
    /// compare against them directly.
    /// </summary>
    public class ConnectStatus
    {
        /// <summary>
        /// 登录失败
        /// </summary>
        public const int LoginFailed = 0;

        /// <summary>
        /// 登录中
        /// </summary>
        public const int Connect = 1;

        /// <summary>
        /// 登录成功
        /// </summary>
        public const int LoginSuccess = 2;

        // the multi-account menu's names for the same two states
        public const int Login = LoginSuccess, Logout = LoginFailed;
    }
}
