/*
 * Runs the given action only when the current token is not a guest. For a guest, it shows a modal
 * prompt owned by the main window instead, and sends a UserLogin message without awaiting it when
 * the prompt returns OK. The action is not run for a guest.
 */
using System.Windows;

using Jalsavan.Sdk;

using static Jalsavan.Sdk.NewProtocol;

namespace Flight.Product.MultiTrade
{
    public class VerificationHelper
    {
        /// <summary>
        /// 游客账户验证
        /// </summary>
        /// <param name="action">登录验证成功需要执行的事件</param>
        public static void VerificationGuest(Action action)
        {
            if (CurrentToken.IsGuest)
            {
                var viewModel = new Privotec.UI.StandardWindows.DialogWindowViewModel
                {
                    ContentText = "游客账户不支持创建交易组，请先登录账户。",
                    LeftButtonText = "登录",
                    Title = "登录账户"
                };

                var qw = new Privotec.UI.StandardWindows.DialogWindow(viewModel: viewModel)
                {
                    Owner = Application.Current.MainWindow
                };

                // ShowDialog blocks until the prompt closes, so the DialogResult read next is the
                // user's choice.
                qw.ShowDialog();
                // Any result other than OK closes the prompt without asking to log in.
                if (qw.DialogResult != Privotec.UI.StandardWindows.StandardDialogResult.OK) return;
                //跳转登录
                _ = Flight.API.ApiController.Instance.SendAsync(Base.MsgType.UserLogin, null);
            }
            else
            {
                // A null action is skipped.
                action?.Invoke();
            }
        }
    }
}
