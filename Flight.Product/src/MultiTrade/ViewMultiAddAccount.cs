/*
 * Backs one editable row of the add-account grid: the company, counter and API chosen, the account
 * and password typed in, the target group and the login outcome. Every setter stores its value and
 * raises PropertyChanged unconditionally, and several chain into others: AccountID drives its
 * watermark, Password and IsShowPassword both write PasswordWaterMark, and PasswordWaterMark then
 * sets the two password visibilities. Setting IsMoni to true starts an asynchronous lookup that
 * later overwrites AccountID and Password.
 */
using Flight.Base;
using Privotec.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;

namespace Flight.Product.MultiTrade
{
    public class ViewMultiAddAccount : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isMoni;

        public bool IsMoni
        {
            get
            {
                return _isMoni;
            }
            set
            {
                _isMoni = value;
                if (_isMoni)
                {
                    // The task is discarded, not awaited, so the setter raises its notification
                    // before the lookup finishes and the account fields change afterwards; setting
                    // IsMoni to false starts nothing and keeps whatever the lookup wrote.
                    _ = GetMoNiAccountInfo();
                }
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsMoni"));
            }
        }

        private string _id;

        public string ID
        {
            get { return _id; }
            set
            {
                _id = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ID"));
            }
        }
        private Visibility _accountIDWaterMark;

        public Visibility AccountIDWaterMark
        {
            get { return _accountIDWaterMark; }
            set
            {
                _accountIDWaterMark = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("AccountIDWaterMark"));
            }
        }
        private string _accountID;

        public string AccountID
        {
            get { return _accountID; }
            set
            {
                _accountID = value;
                // null or "" shows the watermark; any other text collapses it.
                AccountIDWaterMark = string.IsNullOrEmpty(_accountID) ? Visibility.Visible : Visibility.Collapsed;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("AccountID"));
            }
        }
        /// <summary>
        /// Both password visibilities start as Visibility.Visible, the enum's zero value, until
        /// PasswordWaterMark is first assigned; setting Password or IsShowPassword once brings them
        /// into agreement.
        /// </summary>
        private Visibility _passwordWaterMarkVisibility;

        public Visibility PasswordWaterMarkVisibility
        {
            get { return _passwordWaterMarkVisibility; }
            set
            {
                _passwordWaterMarkVisibility = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("PasswordWaterMarkVisibility"));
            }
        }
        /// <summary>
        /// _pwdWaterMark starts as the placeholder prompt; _doubleInputPwd keeps a fixed copy that
        /// Password writes back when cleared.
        /// </summary>
        private string _pwdWaterMark = "双击输入密码";
        private readonly string _doubleInputPwd = "双击输入密码";

        private Visibility _passwordVisibility;

        public Visibility PasswordVisibility
        {
            get { return _passwordVisibility; }
            set
            {
                _passwordVisibility = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("PasswordVisibility"));
            }
        }

        public string PasswordWaterMark
        {
            get { return _pwdWaterMark; }
            set
            {
                _pwdWaterMark = value;
                // Visibility comes from comparing the new text with the placeholder prompt: the
                // prompt shows the watermark and hides the password text, while anything else,
                // masked or plain, does the reverse.
                PasswordWaterMarkVisibility = _pwdWaterMark == "双击输入密码" ? Visibility.Visible : Visibility.Collapsed;
                PasswordVisibility = _pwdWaterMark == "双击输入密码" ? Visibility.Collapsed : Visibility.Visible;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("PasswordWaterMark"));
            }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                //进行显示隐藏
                if (!string.IsNullOrEmpty(_password))
                {
                    // Only the display string changes; _password keeps the real value. For
                    // example, "abc" displays as eight bullets when IsShowPassword is false,
                    // whatever its length, and as "abc" when it is true.
                    PasswordWaterMark = _isShowPassword ? _password : "●●●●●●●●";
                }
                else
                {
                    PasswordWaterMark = _doubleInputPwd;
                }
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Password"));
            }
        }

        private bool _isShowPassword;

        public bool IsShowPassword
        {
            get { return _isShowPassword; }
            set
            {
                _isShowPassword = value;
                //进行显示隐藏
                if (!_isShowPassword)
                {
                    // The display is re-derived from _password, so setting the mode before or
                    // after entering a password gives the same result.
                    PasswordWaterMark = string.IsNullOrEmpty(_password) ? "双击输入密码" : "●●●●●●●●";
                }
                else 
                {
                    PasswordWaterMark = string.IsNullOrEmpty(_password) ? "双击输入密码" : Password;
                }
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsShowPassword"));
            }
        }

        private List<ApiInfo> _apiInfos;

        public List<ApiInfo> ApiInfos
        {
            get { return _apiInfos; }
            set
            {
                _apiInfos = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ApiInfos"));
            }
        }

        private string _comPanyID;

        public string CompanyID
        {
            get { return _comPanyID; }
            set
            {
                _comPanyID = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("CompanyID"));
            }
        }

        /// <summary>
        /// The window sets 0 when a login fails and 1 while logging in, paired with
        /// TraderStatusVisibility.
        /// </summary>
        private int _traderStatus;

        public int TraderStatus
        {
            get { return _traderStatus; }
            set
            {
                _traderStatus = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("TraderStatus"));
            }
        }

        private Visibility _traderStatusVisibility;

        public Visibility TraderStatusVisibility
        {
            get { return _traderStatusVisibility; }
            set
            {
                _traderStatusVisibility = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("TraderStatusVisibility"));
            }
        }

        private Visibility _failedReasonVisibility;

        public Visibility FailedReasonVisibility
        {
            get { return _failedReasonVisibility; }
            set
            {
                _failedReasonVisibility = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("FailedReasonVisibility"));
            }
        }

        private string _failedReason;

        public string FailedReason
        {
            get { return _failedReason; }
            set
            {
                _failedReason = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("FailedReason"));
            }
        }

        private int _counterID;

        public int CounterID
        {
            get { return _counterID; }
            set
            {
                _counterID = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("CounterID"));
            }
        }

        private int _apiID;

        public int ApiID
        {
            get { return _apiID; }
            set
            {
                _apiID = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ApiID"));
            }
        }

        private string _groupID;

        public string GroupID
        {
            get { return _groupID; }
            set
            {
                _groupID = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("GroupID"));
            }
        }
        /// <summary>
        /// 获取模拟账号
        /// </summary>
        /// <returns></returns>
        private async Task GetMoNiAccountInfo()
        {
            // With a null, empty or whitespace user ID the method returns at once and leaves the
            // row's fields unchanged.
            if (string.IsNullOrWhiteSpace(NewProtocol.CurrentToken.UserId))
                return;

            //获取模拟账号信息
            ResultInfo<string> account = await SimulateTrade.GetAccount(NewProtocol.CurrentToken.UserId);
            // On success Data becomes the account ID and the row gets the fixed password in pwd;
            // both go through the setters, so the watermark and masking update too.
            if (!account.IsError) 
            {
                const string pwd = "88888888";
                this.AccountID = account.Data;
                this.Password = pwd;
            }
            else {

                // On an error result both fields are cleared, which brings back the account
                // watermark and the password prompt.
                this.AccountID = String.Empty;
                this.Password = String.Empty;
            }
            return;
        }
    }
}
