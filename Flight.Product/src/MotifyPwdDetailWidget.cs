/*
 * Builds, in code, the dialog content for changing an account password: three password fields, a
 * message label and confirm and cancel buttons placed in a grid. On confirm it validates the input
 * locally, then calls ITradeCallerService to change either the user password or the fund account
 * password, according to IsTradePassword. It closes the owning TradeWindow with DialogResult true
 * only after a successful result. A validation failure, service error or exception is shown in the
 * message label and leaves the window open for another try; cancel closes it with DialogResult
 * false.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using Flight.Base;
using Flight.Product.Controls;

using Privotec.CompositeControl;
using Privotec.CompositeControl.Trade;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// 交易密码修改
    /// </summary>
    public class MotifyPwdDetailWidget : Controls.Widget
    {
        #region 控件
        /// <summary>
        /// Root of the layout, filled by InitView and set as the widget's Content.
        /// </summary>
        private Grid mainGrid;

        private DockPanel oldPwdPanel;
        private Label lblOldPwd;
        private PasswordBoxCanShow txtOldPwd;

        private DockPanel newPwdPanel;
        private Label lblNewPwd;
        private PasswordBoxCanShow txtNewPwd;

        private DockPanel confirmPwdPanel;
        private Label lblConfirmPwd;
        private PasswordBoxCanShow txtConfirmPwd;
        private Label lblMsg;
        private OkButton btnOk;
        private Button btnCancel;

        #endregion

        #region 变量
        /// <summary>
        /// Window hosting this widget; both buttons set its DialogResult and close it.
        /// </summary>
        TradeWindow _parentWindow;
        #endregion

        #region 属性
        /// <summary>
        /// 是修改交易密码
        /// </summary>
        public bool IsTradePassword { get; set; }
        /// <summary>
        /// 账户
        /// </summary>
        public BrokerAccount Account { get; set; }
        #endregion

        /// <summary>
        /// The password form inside <paramref name="parentWindow"/>, which it closes with the result
        /// (true once the counter took the new password).
        /// </summary>
        public MotifyPwdDetailWidget(TradeWindow parentWindow, BrokerAccount account)
        {
            _parentWindow = parentWindow;
            Account = account;
            // Every control is created before InitView so that it can configure and place them;
            // Content is set last, to the finished grid.
            mainGrid = new Grid();
            oldPwdPanel = new DockPanel(); lblOldPwd = new Label(); txtOldPwd = new PasswordBoxCanShow();
            newPwdPanel = new DockPanel(); lblNewPwd = new Label(); txtNewPwd = new PasswordBoxCanShow();
            confirmPwdPanel = new DockPanel(); lblConfirmPwd = new Label(); txtConfirmPwd = new PasswordBoxCanShow();
            lblMsg = new Label(); btnOk = new OkButton(); btnCancel = new Button();
            InitView();
            Content = mainGrid;
        }

        #region 界面
        private void InitView()
        {
            mainGrid.Margin = new Thickness(0, 20, 0, 10);
            // Five equal-height rows and four equal-width columns hold the three password panels,
            // the message label and the two buttons.
            mainGrid.AddRows(new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star));
            mainGrid.AddColumns(new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star),
                new GridLength(1, GridUnitType.Star));

            // The 30-pixel side margins inset each label-and-box row from the grid edges.
            oldPwdPanel.Margin = new Thickness(30, 0, 30, 0);
            newPwdPanel.Margin = new Thickness(30, 0, 30, 0);
            confirmPwdPanel.Margin = new Thickness(30, 0, 30, 0);
            mainGrid.AddChildFLight(oldPwdPanel, 0, 0, 4, 1);
            mainGrid.AddChildFLight(newPwdPanel, 0, 1, 4, 1);
            mainGrid.AddChildFLight(confirmPwdPanel, 0, 2, 4, 1);

            lblOldPwd.Content = "原密码";
            txtOldPwd.Width = 220;
            oldPwdPanel.AddChildFLight(txtOldPwd, Dock.Right);
            oldPwdPanel.AddChildFLight(lblOldPwd, Dock.Left);

            lblNewPwd.Content = "新密码";
            txtNewPwd.Width = 220;
            newPwdPanel.AddChildFLight(txtNewPwd, Dock.Right);
            newPwdPanel.AddChildFLight(lblNewPwd, Dock.Left);

            lblConfirmPwd.Content = "确认密码";
            txtConfirmPwd.Width = 220;
            confirmPwdPanel.AddChildFLight(txtConfirmPwd, Dock.Right);
            confirmPwdPanel.AddChildFLight(lblConfirmPwd, Dock.Left);

            // Validation and service messages appear in this label, which is cleared at the start
            // of each confirm.
            lblMsg.SetForegroundKey(BrushKeys.C1);
            mainGrid.AddChildFLight(lblMsg, 0, 3, 4, 1);

            btnOk.Content = "确认";
            btnOk.Width = 80;
            btnOk.Height = 28;
            btnOk.Click += BtnOk_Click;

            btnCancel.Content = "取消";
            btnCancel.Width = 80;
            btnCancel.Height = 28;
            btnCancel.Width = 80;
            btnCancel.Click += BtnCancel_Click;

            mainGrid.AddChildFLight(btnOk, 1, 4, 1, 1);
            mainGrid.AddChildFLight(btnCancel, 2, 4, 1, 1);
        }
        #endregion

        #region 事件处理

        /// <summary>
        /// async void because it is an event handler, so the try/catch below turns service
        /// exceptions into a message instead of letting them escape the handler.
        /// </summary>
        private async void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            lblMsg.Content = "";
            // Checks run in a fixed order and stop at the first failure, so only one message
            // shows: empty old, empty new, empty confirm, new differing from confirm, then new
            // equal to old. Old "a", new "b" and confirm "c" get the mismatch message, while "a",
            // "a", "a" passes the first four checks and fails the last.
            if (txtOldPwd.InputString == null || txtOldPwd.InputString.Length == 0)
            {
                lblMsg.Content = "请输入原密码！";
                return;
            }

            if (txtNewPwd.InputString == null || txtNewPwd.InputString.Length == 0)
            {
                lblMsg.Content = "请输入新密码！";
                return;
            }

            if (txtConfirmPwd.InputString == null || txtConfirmPwd.InputString.Length == 0)
            {
                lblMsg.Content = "请输入确认密码！";
                return;
            }

            if (txtNewPwd.InputString != txtConfirmPwd.InputString)
            {
                lblMsg.Content = "确认密码与新密码不一致！";
                return;
            }

            if (txtOldPwd.InputString == txtNewPwd.InputString)
            {
                lblMsg.Content = "原密码与新密码不能相同！";
                return;
            }

            //调用修改交易密码

            try
            {
                // The account given to the constructor, or later assigned to Account, decides
                // whose password is changed.
                ModifyPasswordArg modifyArg =  new ModifyPasswordArg()
                {
                    OldPassword = txtOldPwd.InputString,
                    NewPassword = txtNewPwd.InputString,
                    BrokerAccount = Account,
                };
                ResultInfo result;
                // IsTradePassword defaults to false, so unless the caller sets it, the fund
                // account password call is made.
                if (IsTradePassword)
                {
                    result = await AppService.GetService<ITradeCallerService>().ModifyUserPassword(modifyArg);
                }
                else
                {
                    result = await AppService.GetService<ITradeCallerService>().ModifyFundAccountPassword(modifyArg);
                }

                // An error result shows the service's message and keeps the dialog open so the
                // user can correct the input.
                if (result.IsError)
                {
                    lblMsg.Content = result.ErrorMsg;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service calls ends up here, shown with a prefix; the
                // dialog stays open.
                lblMsg.Content = "异常：" + ex.Message;
                return;
            }

            // Reached only when every check passed, the call returned without error and nothing
            // threw.
            _parentWindow.DialogResult = true;
            _parentWindow.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel makes no service call; the host sees false.
            _parentWindow.DialogResult = false;
            _parentWindow.Close();
        }
        #endregion
    }
}
