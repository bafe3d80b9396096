/*
 * Shows a one-time tip window offering to turn on buy/sell point marking, and turns that marking
 * on when its left button is clicked. ShowWindow keeps at most one window open through the static
 * _guideWindow, which the Closed handler resets to null. The click handler acts on the account
 * held in the static _account. The window appears only when no marking is on for the account and
 * the account's shown flag is unset.
 */
using Flight.Sdk;
using Privotec.Sdk;
using Privotec.UI.StandardWindows;
using Privotec.Interface;
using Flight.Sdk.Business.AccountAnalyze;
using Jalsavan.Sdk;
using Flight.Base;
using System.Windows;
using Privotec.CompositeControl;

namespace Flight.Product
{
    public class BSMarkGuideWindow : MessageTipWindow
    {
        private static BSMarkGuideWindow _guideWindow;
        /// <summary>
        /// Set on every ShowWindow call, even the ones that return early, so the click handler acts
        /// on the account most recently passed in.
        /// </summary>
        private static BrokerAccount _account;

        public BSMarkGuideWindow()
            : base(MessageTipWindowType.TipWindow, null)
        {
            this.Title = "复盘神器 成交点标注已上线";
            this.ContentPart1 = "当日分时成交标注点，操作记录一目了然。\n" +
                                "历史日K标记买卖平点，复盘总结，完善交易策略。";
            this.LeftButtonText = "一键开启";

            this.Closed += this.BSMarkGuideWindow_Closed;
        }

        public static void ShowWindow(BrokerAccount mainAccount)
        {
            _account = mainAccount;
            if (_guideWindow != null)
            {
                return;
            }

            if (Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().IsTrendBSMarkEnabled ||
                (Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().CandleBSMarkSwitchs.TryGetValue(mainAccount.AccountID, out var m) && m))
            {
                return;
            }

            if (BuySellMarkConfig.Instance.GetGuideShowed(mainAccount.AccountID) == true)
            {
                return;
            }

            // The flag is saved before the window opens, so the guide is not offered again for
            // this account even if the user closes it without clicking.
            BuySellMarkConfig.Instance.SetGuideShowed(mainAccount.AccountID, true);
            _guideWindow = new BSMarkGuideWindow();
            _guideWindow.BtnLeft.Click += OkButton_Click;
            _guideWindow.Show();
        }

        private static async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            CbasCenter.SendCbas(119,
                FKeyInput.Button, FMouseInput.Left,
                new string[] { "成交点标注", "一键开启" });

            if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().IsTrendBSMarkEnabled)
            {
                Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<ChartShowConfig, bool>(s => s.IsTrendBSMarkEnabled, true);
            }

            var accountid = _account.AccountID;
            var counter = CompanyCollection.GetCounter(_account);
            // Candle marking is switched per account; when the account has no entry or its entry
            // is false, signing may be needed before the open request is sent.
            if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().CandleBSMarkSwitchs.TryGetValue(accountid, out var marksw) || !marksw)
            {
                if (await AccountAnalyzeWebHelper.GetIsNeedSign(_account, counter?.OutCompanyID, counter?.OutCounterID))
                {
                    var AccountWindows = new AccountAnalyzeAgreementWindow(true, Application.Current.MainWindow) { };
                    var result = AccountWindows.ShowDialog();
                    // Only an explicit decline stops here; a null dialog result still goes on to
                    // send the open request.
                    if (result == false)
                        return;
                }
                Jalsavan.Sdk.AppService.GetService<ITradeEntryService>().SendMessageWithLogin(StartType.SAConsumerRishBtn, MsgType.FTDBSMarkerOpen, "");
            }
        }

        private void BSMarkGuideWindow_Closed(object sender, System.EventArgs e)
        {
            _guideWindow = null;
        }
    }
}
