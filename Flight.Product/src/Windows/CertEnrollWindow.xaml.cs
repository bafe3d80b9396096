/*
 * A dialog that collects a trading account, its password and a certificate PIN, checks them, and
 * then either enrolls a certificate or resets its PIN through the trade caller service. The
 * constructor's certType picks the starting mode (0 enrolls, any other value resets), and a reply
 * saying the PIN is locked switches the dialog to reset mode. Callers must set Company and Counter
 * before OK is pressed; otherwise OK only shows a message. On success the account is written to
 * settings, and the dialog closes with DialogResult true.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Flight.Sdk.Business;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.StandardWindows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.CompositeControl.Trade;

namespace Flight.Product.Windows
{
    public partial class CertEnrollWindow : TradeWindow
    {
        /// <summary>
        /// Mode flag: 0 means enroll, any other value means reset. btnOK_Click reads it to decide
        /// whether to show the overwrite prompt, and TradeCertEnroll reads it to choose which
        /// service call to make.
        /// </summary>
        private int _certType = 0;

        /// <summary>
        /// 期商配置二要素
        /// </summary>
        public Base.ICompany Company { get; set; }
        /// <summary>
        /// 交易柜台
        /// </summary>
        public Base.Counter Counter { get; set; }

        public CertEnrollWindow(Window parentWindow = null, int certType = 0, string account = "") : base(false)
        {
            this.InitializeComponent();
            if (parentWindow != null)
            {
                Owner = parentWindow;
            }
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            HideMaxAndMinBtn();
            this._certType = certType;
            string dialog_title = certType == 0 ? "申请证书PIN码" : "重置证书PIN码";
            Title = dialog_title;
            SetTitleContent(dialog_title);

            // The account is filled in before the handlers are attached below, so this assignment
            // does not run RefreshButton, and the OK button keeps its initial state.
            this.txtAccount.Text = account;
            if (string.IsNullOrEmpty(account))
            {
                this.txtAccount.Focus();//默认聚焦账号框
            }
            else
            {
                this.txtPassword.Focus();
            }

            this.txtAccount.TextChanged += this.TxtAccount_TextChanged;
            this.txtPassword.PasswordChanged += this.TxtPassword_PasswordChanged;
            this.txtPIN.PasswordChanged += this.TxtPIN_PasswordChanged;
        }

        /// <summary>
        /// While "same password" is checked, both PIN boxes copy the trading password, and
        /// TxtPassword_PasswordChanged keeps them in step on each later edit.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.txtPIN.InputString = this.txtPassword.InputString;
            this.txtPINConfirm.InputString = this.txtPassword.InputString;
        }

        /// <summary>
        /// Unchecking clears both PIN boxes rather than restoring what they held before.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.txtPIN.InputString = string.Empty;
            this.txtPINConfirm.InputString = string.Empty;
        }

        private void TxtAccount_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshButton();
        }

        private void TxtPassword_PasswordChanged(string obj)
        {
            if (this.ckbSamePwd.IsChecked == true)
            {
                this.txtPIN.InputString = this.txtPassword.InputString;
                this.txtPINConfirm.InputString = this.txtPassword.InputString;
            }
            RefreshButton();
        }

        private void TxtPIN_PasswordChanged(string obj)
        {
            // The watermark shows only while the PIN box is empty.
            this.lblWaterMark.Visibility = string.IsNullOrEmpty(obj) ? Visibility.Visible : Visibility.Collapsed;
            RefreshButton();
        }

        /// <summary>
        /// OK is enabled only when account, password and PIN are all non-empty. The confirm box is
        /// not checked here; btnOK_Click checks it.
        /// </summary>
        private void RefreshButton()
        {
            if (string.IsNullOrEmpty(this.txtAccount.Text) || string.IsNullOrEmpty(this.txtPassword.InputString) || string.IsNullOrEmpty(this.txtPIN.InputString))
            {
                this.btnOK.IsEnabled = false;
                return;
            }
            this.btnOK.IsEnabled = true;
        }

        /// <summary>
        /// The checks run in order, and the first one that fails writes its message and stops. For
        /// example, PIN "12345" passes the empty check but fails the length check (5 &lt; 6).
        /// </summary>
        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.Company == null || this.Counter == null)
            {
                this.txtMsg.Text = "请重新选择期商柜台！";
                return;
            }

            if (string.IsNullOrWhiteSpace(this.txtAccount.Text))
            {
                this.txtMsg.Text = "请输入交易账号！";
                return;
            }

            if (string.IsNullOrWhiteSpace(this.txtPassword.InputString))
            {
                this.txtMsg.Text = "请输入交易密码！";
                return;
            }

            if (string.IsNullOrWhiteSpace(this.txtPIN.InputString))
            {
                this.txtMsg.Text = "请输入PIN码！";
                return;
            }

            if (this.txtPIN.InputString.Length < 6)
            {
                this.txtMsg.Text = "PIN码长度不能小于6位！";
                return;
            }

            if (string.IsNullOrWhiteSpace(this.txtPINConfirm.InputString))
            {
                this.txtMsg.Text = "请输入确认PIN码！";
                return;
            }

            if (this.txtPIN.InputString != this.txtPINConfirm.InputString)
            {
                this.txtMsg.Text = "PIN码不一致，请确认！";
                return;
            }
            CbasCenter.SendCbas(4386, FKeyInput.Trade, FMouseInput.Trade, "期货交易", "申请证书密码", "确认");
            // The account ID is trimmed here, but the password and PIN are kept exactly as typed.
            BrokerAccount account = new BrokerAccount()
            {
                AccountID = this.txtAccount.Text.Trim(),
                CompanyID = Company.CompanyID,
                CounterID = Counter.CounterID,
                Password = this.txtPassword.InputString,
                PIN = this.txtPIN.InputString
            };
            if (this._certType == 0)
            {
                // Only in enroll mode: if the saved SMCert record equals this account under
                // BrokerAccount's == operator, the user is asked first, and any answer but OK
                // cancels.
                if (new BrokerAccount(AppService.ConfigAccessor.GetProperty((TradeSettings s) => s.Common.SMCert)) == account)
                {
                    StandardDialogResult result = DialogWindowShow.Show("已申请证书PIN码，是否重新申请并覆盖原有证书PIN码？", "覆盖证书", "重新申请", "取消", this, null, true, false);

                    if (result != StandardDialogResult.OK)
                    {
                        return;
                    }
                }
            }
            
            await this.TradeCertEnroll(account);
        }

        private async Task TradeCertEnroll(BrokerAccount account)
        {
            // Only the first gateway entry of the counter is used, and an empty list stops the
            // request before the button is disabled.
            var apiInfo = Counter.ApiInfos.FirstOrDefault();

            if (apiInfo == null)
            {
                this.txtMsg.Text = "网关交易地址为空";
                return;
            }
            // OK stays disabled while the request runs so a second click cannot start another one;
            // every exit path after this point turns it back on.
            this.btnOK.IsEnabled = false;
            this.txtMsg.Text = "正在执行...";
            if (!await QuerySupport.LoadCertFile(Counter.CertFile, this.Company.CompanyID, apiInfo.TradeIP))
            {
                this.btnOK.IsEnabled = true;
                this.txtMsg.Text = "加载国密根证书失败";
                return;
            }
            // For this company on an Agg counter, the ID is left-padded with zeros to 12
            // characters, e.g. "12345" becomes "000000012345"; IDs of 12 or more characters stay
            // unchanged. This changes the shared account object, so the padded ID is also the one
            // saved later.
            if (Company.CompanyID == "XJYqh" && Counter.CounterType == CounterType.Agg)
            {
                account.AccountID = account.AccountID.PadLeft(12, '0');
            }
            TradeAdapterCfg adapterCfg = new TradeAdapterCfg()
            {
                CompanyID = Company.CompanyID,
                BrokerID = this.Counter.BrokerID,
                Address = apiInfo.TradeIP,
                QryAddress = apiInfo.QueryIp,
                BrokerAccount = account.AccountID,
                Password = account.Password,
                PIN = account.PIN
            };
            ResultInfo result;
            // The mode flag picks the call: CertEnroll for 0, ResetPin otherwise, and both get the
            // same adapter configuration.
            if (this._certType == 0)
            {
                result = await AppService.GetService<ITradeCallerService>().CertEnroll(new CertEnrollArg()
                {
                    AdapterCfg = adapterCfg,
                    BrokerAccount = account
                });
            }
            else
            {
                result = await AppService.GetService<ITradeCallerService>().ResetPin(new ResetPinArg()
                {
                    AdapterCfg = adapterCfg,
                    Pin = account.PIN,
                    BrokerAccount = account
                });
            }

            this.btnOK.IsEnabled = true;
            if (result.IsError)
            {
                this.txtMsg.Text = result.ErrorMsg;
                // A locked-PIN reply turns the dialog into reset mode, so the next OK click calls
                // ResetPin and skips the overwrite prompt.
                if (result.ErrorMsg.Contains("PIN码已锁定"))
                {
                    (this.btnOK).Content = "重置PIN";
                    this._certType = 1;
                }
                return;
            }
            MessageTipWindowShow.GlobalTipShow("证书PIN码申请成功!", TipIconKeys.Success, null, 3);

            // The record is saved only after a successful call, using the ID as sent to the
            // server.
            SaveCertEnrollRecord(account);
            DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CbasCenter.SendCbas(4387, FKeyInput.Trade, FMouseInput.Trade, "期货交易", "申请证书密码", "取消");
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Stores the account's unique ID under SMCert; btnOK_Click reads it back through the
        /// BrokerAccount constructor for the overwrite check.
        /// </summary>
        public static void SaveCertEnrollRecord(BrokerAccount account)
        {
            AppService.ConfigAccessor.SetProperty((TradeSettings s) => s.Common.SMCert, account.GetUniqueAccountID());
        }
    }
}
