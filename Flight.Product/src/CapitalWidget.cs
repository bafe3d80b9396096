/*
 * Hosts the capital-transfer page for one broker account: an account label on top, a tab container
 * holding a bank-to-futures and a futures-to-bank form, and a transfer serial view beside them. On
 * load it asks the trade service for the account's contract banks and broadcasts them through the
 * static BankInited event. Both forms handle that event to fill their card pickers. Card choices
 * in either form come back through NotifyBankID and set the serial view's BankID, and switching
 * tabs copies the selected form's BankID there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using Privotec.UI;
using Flight.Base;
using Privotec.Interface;
using Privotec.CompositeControl;
using Flight.Sdk;
using Privotec.CompositeControl.Trade;
using Flight.Product.Controls;

namespace Flight.Product
{
    public class CapitalWidget : Controls.Widget
    {
        /// <summary>
        /// Serial view whose BankID follows whichever form last reported a non-blank card or became
        /// the selected tab.
        /// </summary>
        private TransferSerialWidget detail;

        private FutureToBankWidget futureToBank;
        private BankToFutureWidget bank;
        private DockPanel OperationPanel = new DockPanel() { LastChildFill = true, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
        private WidgetContainer Operation_Container = new WidgetContainer();
        private Label account_label = new Label() { Padding = new Thickness(10, 0, 8, 0) };
        private DockPanel AccountBar = new DockPanel();

        private DockPanel MainPanel = new DockPanel() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
        public BrokerAccount Account { get; set; }
        List<ContractBank> BankCardInfos = new List<ContractBank>();
        public CapitalWidget(BrokerAccount account)
        {
            this.Account = account;
            detail = new TransferSerialWidget(account) { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
            // Both forms subscribe to BankInited in their constructors, so they are listening
            // before CapitalWidget_Loaded broadcasts.
            futureToBank = new FutureToBankWidget(account) { Width = 280 };
            bank = new BankToFutureWidget(account) { Width = 280 };
            account_label.Content = "交易账号：" + account.AccountID;
            AccountBar.AddChildFLight(account_label, Dock.Left);
            var TabItem_bank = new Controls.TabItemAnimation("银行转期货", null, Operation_Container)
            {
                Content = bank,
            };
            // Both forms share one NotifyBankID handler, so whichever picker changed last sets the
            // serial view's bank.
            bank.NotifyBankID += NotifyBankID;
            Operation_Container.Items.Add(TabItem_bank);
            var TabItem_future = new Controls.TabItemAnimation("期货转银行", null, Operation_Container)
            {
                Content = futureToBank,
            };
            futureToBank.NotifyBankID+= NotifyBankID;
            Operation_Container.Margin = new Thickness(1, 1, 0, 1);
            Operation_Container.SetResourceReference(BorderBrushProperty, BrushKeys.L1);
            Operation_Container.BorderThickness = new Thickness(0, 1, 1, 0);
            Operation_Container.Items.Add(TabItem_future);
            Operation_Container.SelectionChanged += Operation_Container_SelectionChanged;

            // With LastChildFill on, the serial view, docked last, takes the width left beside the
            // tab container.
            OperationPanel.AddChildFLight(Operation_Container, System.Windows.Controls.Dock.Left);
            OperationPanel.AddChildFLight(detail, System.Windows.Controls.Dock.Left);
            detail.Margin = new Thickness(1, 1, 0, 1);
            MainPanel.AddChildFLight(AccountBar, System.Windows.Controls.Dock.Top);
            MainPanel.AddChildFLight(OperationPanel, System.Windows.Controls.Dock.Left);
            this.Content = MainPanel;
            // The bank query starts on Loaded, after both forms have subscribed; each Loaded raise
            // queries again.
            this.Loaded += CapitalWidget_Loaded;
        }
        void CapitalWidget_Loaded(object sender, RoutedEventArgs e)
        {
            GetContractBanks();
        }
        /// <summary>
        /// 查询银行卡
        /// </summary>
        private async Task GetContractBanks()
        {
            // A failed query shows an error tip and broadcasts nothing, leaving the forms' pickers
            // as they were.
            ResultInfo<List<ContractBank>> result = await AppService.GetService<ITradeCallerService>().GetContractBanks(this.Account);
            if (result.IsError)
            {
                MessageTip.SetError("查询银行失败", result.ErrorMsg, this.Account);
                return;
            }
            this.BankCardInfos = result.Data;
            // Broadcasts through the static event with the account, so only the transfer widgets
            // of this account are refilled.
            if (CapitalWidget.BankInited != null)
                CapitalWidget.BankInited(this.Account, result.Data);
        }
        /// <summary>
        /// 切换转账
        /// </summary>
        private void Operation_Container_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tabs were added bank-to-futures first, so index 0 (and -1 with no selection) reads
            // the bank form and any other index the futures form. Unlike NotifyBankID, an empty
            // BankID is copied through here.
            detail.BankID = Operation_Container.SelectedIndex <= 0 ? bank.BankID : futureToBank.BankID;
        }
        /// <summary>
        /// Static, so each broadcast reaches every subscribed form of every CapitalWidget; the
        /// account argument lets receivers filter.
        /// </summary>
        public static event Action<BrokerAccount, List<ContractBank>> BankInited;

        private void NotifyBankID(string bankID)
        {
            // Blank IDs are ignored, so clearing a picker does not clear the serial view's BankID.
            if (string.IsNullOrWhiteSpace(bankID))
            {
                return;
            }
            detail.BankID = bankID;
        }
    }
}
