/*
 * Provides the content of the strategy stop confirmation dialog. It shows a message with two
 * buttons and reports the choice through the Close event, true for btnClose and false for
 * btnCancel, leaving the closing itself to whoever subscribes.
 */
using System;
using Privotec.Util;
using System.Windows;
using System.Windows.Controls;


namespace Flight.Product.CustomControls.Strategy
{
    public partial class StrategyStopConfirmPage
    {
        public event Action<bool>? Close;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StrategyStopConfirmPage()
        {
            InitializeComponent();

            // The icon is built in code and placed into gridIcon, which must already exist from
            // InitializeComponent.
            var privotecIcon = new Privotec.UI.Controls.PrivotecIcon("GeometryGroup.SysSetting.About", Privotec.UI.BrushKeys.Gold7, Privotec.UI.BrushKeys.Gold7) { SizePattern = Privotec.UI.Controls.IconSizePattern.Medium };
            gridIcon.Children.Add(privotecIcon);
        }

        /// <summary>
        /// A null or empty argument leaves that element's existing text unchanged, so callers can
        /// override only the message.
        /// </summary>
        public void SetContent(string message, string okBtnContent, string cancelBtnContent)
        {
            if (!string.IsNullOrEmpty(message))
            {
                txtMessage.Text = message;
            }
            if (!string.IsNullOrEmpty(okBtnContent))
            {
                this.btnClose.Content = okBtnContent;
            }
            if (!string.IsNullOrEmpty(cancelBtnContent))
            {
                this.btnCancel.Content = cancelBtnContent;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close?.Invoke(true);
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close?.Invoke(false);
        }
    }
}
