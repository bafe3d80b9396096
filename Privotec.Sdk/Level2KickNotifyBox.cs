using Privotec.UI.Controls;
using System.Windows;

namespace Privotec.Sdk
{
    /// <summary>
    /// The notice Product.IntelligenceTrade shows when the quote server signs this user out ("ACTION=KICK": the account
    /// signed in elsewhere); its one button closes it.
    /// </summary>
    public class Level2KickNotifyBox : NotifyBox
    {
        public Level2KickNotifyBox()
        {
            MessageTitle.Content = "下线提醒";
            MessageContent.Text = "您的账号已在其他地方登录，当前连接已断开。";
            ImageLabel.Visibility = Visibility.Collapsed;
            LeftButton.Visibility = Visibility.Collapsed;
            RightButton.Content = "知道了";
        }
    }
}
