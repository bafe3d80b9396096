/*
 * Builds the bank-to-futures transfer form for one broker account: a bank card picker, fund and
 * bank password boxes, an amount box, a status label and two buttons. Bank cards arrive through
 * CapitalWidget's static BankInited event. The handler keeps only lists for this widget's Account
 * and turns them into picker menu items. Editing or choosing a card recomputes BankID and forwards
 * it through NotifyBankID. Each button checks its inputs in order and stops at the first failure
 * with a message in the status label; otherwise it calls the trade service asynchronously and
 * shows the service's error or result in that same label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Privotec.UI.Controls;
using Privotec.CompositeControl;
using Flight.Sdk;
using Jalsavan.Sdk;
using Flight.Base;
using Privotec.Interface;
using Privotec.CompositeControl.Trade;
using Privotec.UI;

namespace Flight.Product
{
    /// <summary>
    /// Bank-to-futures form hosted by CapitalWidget as the first tab.
    /// </summary>
    public class BankToFutureWidget : Controls.Widget
    {
        /// <summary>
        /// Balance-query button wired to CheckMargin. It is docked right after the transfer button,
        /// so it sits to that button's left.
        /// </summary>
        private Button margin_button = new Button()     //查询额度
        {
            Content = "查询余额",
            Width = 86,
            Height = 30,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        private OkButton transaction_button = new OkButton()    //转账
        {
            Content = "转账",
            Width = 86,
            Height = 30,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };

        /// <summary>
        /// Status line shared by validation messages and service replies. UpdateMessage writes both
        /// its Content and ToolTip, so the full text is also available on hover.
        /// </summary>
        private Label message_tip = new Label()
        {
            Height = 24,
            Margin = new Thickness(0, 5, 0, 0),
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
        };

        private StackPanel MainPanel = new StackPanel() { Orientation = Orientation.Vertical };
        /// <summary>
        /// Bank card picker. Its current_bank is the selection both buttons read, and
        /// DoFillAcountBox rebuilds its menu.
        /// </summary>
        BankAccountTextBox account = new BankAccountTextBox() { Text = "", Margin = new Thickness(11, 11, 0, 0) };
        WaterMarkPassword traderPassWord = new WaterMarkPassword("密码") { MainHeight = 22, VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Password = "", MaxLength = 50 };
        /// <summary>
        /// Free text. It is parsed with double.TryParse only when the transfer button is pressed.
        /// </summary>
        TextBox money = new TextBox()    //转账金额
        {
            Height = 22,
            Width = 114,
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom
        };
        WaterMarkPassword bankPassWord = new WaterMarkPassword("密码") { MainHeight = 22, VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Password = "", MaxLength = 50 };
        /// <summary>
        /// Compared with != against the account in each BankInited broadcast to decide whether a
        /// bank list belongs to this widget.
        /// </summary>
        public BrokerAccount Account { get; set; }
        /// <summary>
        /// Starts empty and is replaced wholesale by each matching broadcast.
        /// </summary>
        private List<ContractBank> BankCardInfos = new List<ContractBank>();
        public BankToFutureWidget(BrokerAccount brokerAccount)
        {
            // BankID starts empty so CapitalWidget can read it on a tab switch before any card is
            // chosen.
            BankID = string.Empty;
            this.Account = brokerAccount;
            MainPanel.SetBackgroundKey(BrushKeys.F1);
            traderPassWord.SetBackgroundKey(BrushKeys.F1);
            bankPassWord.SetBackgroundKey(BrushKeys.F1);
            // UpdateMessage is stored as a delegate so the transfer handler can pass it to
            // Dispatcher.Invoke.
            this.UpdateMessageEvent = this.UpdateMessage;

            // Every text change in the picker recomputes BankID and notifies listeners.
            account.TextBox.TextChanged += TextBox_TextChanged;
            MainPanel.Children.Add(account);
            // Rows are added top to bottom in display order: card picker, fund password, bank
            // password, amount, status label, then the button bar.
            DockPanel tranderPwdP = new DockPanel() { Height = 32 };
            tranderPwdP.Children.Add(new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Text = "资金密码:", Margin = new Thickness(11, 11, 6, 3) });
            tranderPwdP.Children.Add(traderPassWord);
            MainPanel.Children.Add(tranderPwdP);
            DockPanel bankPwdP = new DockPanel() { Height = 32 };
            bankPwdP.Children.Add(new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Text = "银行密码:", Margin = new Thickness(11, 11, 6, 3) });
            bankPwdP.Children.Add(bankPassWord);
            MainPanel.Children.Add(bankPwdP);
            StackPanel moneyP = new StackPanel() { Orientation = Orientation.Horizontal, Height = 32 };
            moneyP.Children.Add(new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Text = "转账金额:", Margin = new Thickness(11, 11, 6, 3) });
            moneyP.Children.Add(money);
            moneyP.Children.Add(new TextBlock() { VerticalAlignment = System.Windows.VerticalAlignment.Bottom, Text = "CNY", Margin = new Thickness(11, 11, 6, 3) });
            MainPanel.Children.Add(moneyP);

            message_tip.SetForegroundKey(BrushKeys.Orange7);
            MainPanel.Children.Add(message_tip);
            // LastChildFill is off so the right-docked buttons keep their fixed 86 width instead
            // of the last one stretching.
            DockPanel buttonP = new DockPanel() { Height = 40, LastChildFill = false };
            buttonP.AddChildFLight(transaction_button, Dock.Right);
            transaction_button.Click += BankToTrader;
            buttonP.AddChildFLight(margin_button, Dock.Right);
            margin_button.Click += CheckMargin;
            // For accounts that IsMoNi flags, the card box is read-only and both password boxes
            // are prefilled and disabled, so the empty-password checks in the handlers pass
            // without user input.
            if (CompanyCollection.IsMoNi(Account))//模拟交易
            {
                account.TextBox.IsReadOnly = true;
                traderPassWord.Password = "111111";
                bankPassWord.Password = "111111";
                traderPassWord.IsEnabled = false;
                bankPassWord.IsEnabled = false;
            }
            MainPanel.Children.Add(buttonP);
            // Subscribes to a static event, so this widget stays referenced by the event until the
            // handler is removed; every open instance receives each bank list and keeps only its
            // own account's.
            CapitalWidget.BankInited += this.CapitalWidget_BankInited;
            this.Content = MainPanel;
        }

        /// <summary>
        /// Runs for every CapitalWidget broadcast. Lists for other accounts are ignored; a matching
        /// list replaces the cached one and rebuilds the picker menu.
        /// </summary>
        void CapitalWidget_BankInited(BrokerAccount brokerAccount, List<ContractBank> banks)
        {
            if (brokerAccount != this.Account)
            {
                return;
            }
            this.BankCardInfos = banks;
            this.DoFillAcountBox();
        }

        /// <summary>
        /// 选择账号是改变TRUE连连
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An edit without a selection leaves current_bank null, so the bank ID falls back to
            // empty.
            this.BankID = account.current_bank?.bankId ?? string.Empty;
            // NotifyBankID may be unset. CapitalWidget attaches a handler that ignores blank IDs,
            // so clearing the selection leaves the serial view's bank unchanged.
            this.NotifyBankID?.Invoke(this.BankID);
        }

        /// <summary>
        /// Last bank ID from the picker. CapitalWidget reads it when the bank-to-futures tab
        /// becomes selected.
        /// </summary>
        public string BankID;
        public Action<string> NotifyBankID;

        /// <summary>
        /// 查询可转金额
        /// </summary>
        private async void CheckMargin(object obj, RoutedEventArgs e)
        {
            // The old message is cleared first so it does not linger while the request is pending;
            // every exit path below writes a new one.
            message_tip.Content = "";
            var accountSelect = account.current_bank;
            // Checks run in the order card, fund password, bank password, and only the first
            // failure is shown.
            if (accountSelect == null)
            {
                this.UpdateMessage("请选择一个账号！");
                return;
            }
            var funPassWodIn = traderPassWord.Password;
            if (string.IsNullOrEmpty(funPassWodIn))
            {
                this.UpdateMessage("资金密码不能为空！");
                return;
            }
            var bankPassWodIn = bankPassWord.Password;
            if (string.IsNullOrEmpty(bankPassWodIn))
            {
                this.UpdateMessage("银行密码不能为空！");
                return;
            }
            // The balance query needs the card and both passwords but no amount.
            GetBankBalanceArg arg = new GetBankBalanceArg();
            arg.BankAccount = accountSelect.bankCardId;
            arg.BankID = accountSelect.bankId;
            arg.BankPassword = bankPassWodIn;
            arg.FundPassword = funPassWodIn;
            arg.BrokerAccount = this.Account;
            // The await starts from a WPF click handler, so the continuation resumes on the UI
            // thread and UpdateMessage can be called directly.
            var result = await AppService.GetService<ITradeCallerService>().GetBankBalance(arg);
            // Balance is shown with "f2", two decimals; for example 1234.5 shows as 银行余额:1234.50.
            if (result.IsError)
                this.UpdateMessage(result.ErrorMsg);
            else
                this.UpdateMessage(string.Format("银行余额:{0}", result.Data.ToString("f2")));
        }

        /// <summary>
        /// 银期资金转账
        /// </summary>
        private async void BankToTrader(object obj, RoutedEventArgs e)
        {
            // Clears the previous message before validating; every return path below writes a new
            // one.
            message_tip.Content = "";
            var accountSelect = account.current_bank;
            if (accountSelect == null)
            {
                this.UpdateMessage("请选择一个账号！");
                return;
            }
            var funPassWodIn = traderPassWord.Password;
            if (string.IsNullOrEmpty(funPassWodIn))
            {
                this.UpdateMessage("资金密码不能为空！");
                return;
            }
            var bankPassWodIn = bankPassWord.Password;
            // The amount checks follow the card and fund-password checks.
            if (string.IsNullOrEmpty(money.Text))
            {
                this.UpdateMessage("请输入金额！");
                return;
            }
            // TryParse rejects non-numbers and the <= 0 test rejects zero and negatives. For
            // example "abc", "0" and "-5" all get the same message, while "100.5" passes as 100.5.
            double monInput = 0;
            var isDou = double.TryParse(money.Text, out monInput);
            if (!isDou || monInput <= 0)
            {
                this.UpdateMessage("请输入大于0的正确金额！");
                return;
            }
            BankBrokerTransferArg arg = new BankBrokerTransferArg();
            arg.BankAccount = accountSelect.bankCardId;
            arg.BankID = accountSelect.bankId;
            arg.BankPassword = bankPassWodIn;
            arg.FundPassword = funPassWodIn;
            arg.TradeAmount = monInput;
            arg.BrokerAccount = this.Account;
            // A success result means the request was accepted, not that funds moved, which is why
            // the reply asks the user to check the outcome.
            var result = await AppService.GetService<ITradeCallerService>().ReqBankToBroker(arg);
            if (result.IsError)
            {
                // Dispatcher.Invoke runs UpdateMessageEvent synchronously on the UI thread with
                // the message as its single argument.
                this.Dispatcher.Invoke(this.UpdateMessageEvent, result.ErrorMsg);
            }
            else
            {
                this.Dispatcher.Invoke(this.UpdateMessageEvent, "转账已受理，具体结果请查询！");
            }
            // For stock option accounts, SendCbas follows every request that reaches the service,
            // whether it failed or was accepted. It is not reached when validation stops early.
            if (Flight.Base.CompanyCollection.IsStockOptionAccount(Account))
            {
                CbasCenter.SendCbas(18, FKeyInput.F3, tags: new[] { "股票期权交易", "银期转账", "转账" });
            }
        }

        /// <summary>
        /// Public delegate set to UpdateMessage in the constructor. Reassigning it redirects
        /// transfer replies but not validation or balance messages, which call UpdateMessage
        /// directly.
        /// </summary>
        public Action<string> UpdateMessageEvent;
        private void UpdateMessage(string tip)
        {
            this.message_tip.Content = tip;
            this.message_tip.ToolTip = tip;
        }

        #region 填充银行卡控件

        /// <summary>
        /// 填充银行卡控件
        /// </summary>
        private void DoFillAcountBox()
        {
            // Maps each ContractBank's BankID, BankName and BankAccount to the item's bankId,
            // bankName and bankCardId. bankCardId is later sent as BankAccount in the service
            // arguments.
            List<BankAccountItem> accounts = new List<BankAccountItem>();
            foreach (var item in this.BankCardInfos)
            {
                accounts.Add(new BankAccountItem()
                {
                    bankId = item.BankID,
                    bankName = item.BankName,
                    bankCardId = item.BankAccount,
                });
            }
            // The full list is handed over on each broadcast rather than merged with earlier ones.
            this.account.MakeUserMenu(accounts);
        }

        #endregion
    }
}
