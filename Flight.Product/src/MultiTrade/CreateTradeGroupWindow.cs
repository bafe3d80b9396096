/*
 * Asks for a new trade group name in an input-box dialog. TbReName_TextChanged keeps the confirm
 * button enabled only for a non-blank name of at most 10 characters. The confirm click runs a
 * sensitive-word check and then creates the group through ITradeGroupService. On success it stores
 * the result in TradeGroup and closes with OK; a service error is shown in WarnText and the dialog
 * stays open.
 */
using Flight.Product.MultiTrade;
using Flight.Base;
using Privotec.Interface;
using System.Windows;
using System.Windows.Controls;
using Privotec.UI.StandardWindows;
using Privotec.CompositeControl;
using Privotec.UI.Controls;
using Privotec.UI;
using Jalsavan.Sdk;

namespace Flight.Product.MultiTrade
{ 
    public class CreateTradeGroupWindow : DialogWindow
    {
        /// <summary>
        /// 新增的交易组
        /// </summary>
        public TradeGroup TradeGroup;
        public CreateTradeGroupWindow(Window parentWindow = null) : base(type: DialogWindowType.InputBox)
        {
            Title = "创建交易组";
            ContentText = "请输入交易组名称";
            // The owner falls back to the application's main window when no parent is given.
            Owner = parentWindow != null ? parentWindow : Application.Current.MainWindow;
            TbReName.TextChanged += TbReName_TextChanged;
        }

        protected override async void BtnLeft_Click(object sender, RoutedEventArgs e)
        {
            // The sensitive-word check runs before AddGroup, so a rejected name never reaches the
            // group service.
            if (!await SecurityCheckAccess.SensitiveWordCheckAsync(SecurityCheckAccessEnum.TRADE_HOLDINGSINTERCEPT_SETTING, TbReName.Text))
            {
                MessageTipWindowShow.GlobalTipShow("您的输入包含敏感词汇，请调整后再试");
                return;
            }

            var resultInfoTradeGroup = await AppService.GetService<ITradeGroupService>().AddGroup(TbReName.Text);
            if (resultInfoTradeGroup.IsError)
            {
                WarnText = resultInfoTradeGroup.ErrorMsg;
                return;
            }

            // Callers should read TradeGroup only after an OK result; it is null otherwise.
            TradeGroup = resultInfoTradeGroup.Data;

            DialogResult = StandardDialogResult.OK;
            Close();
        }

        /// <summary>
        /// 输入长度校验，只允许输入10个字符
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbReName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Example: 11 characters shows the warning and disables the button; a whitespace-only
            // name disables it with no message; 1 to 10 non-blank characters clears the warning
            // and enables it.
            if (TbReName.Text.Length > 10)
            {
                WarnText = "最多输入10个字符";
                BtnLeft.IsEnabled = false;
                return;
            }
            if(string.IsNullOrWhiteSpace(TbReName.Text))
            {
                BtnLeft.IsEnabled = false;
                return;
            }
            WarnText = "";
            BtnLeft.IsEnabled = true;
        }
    }
}
