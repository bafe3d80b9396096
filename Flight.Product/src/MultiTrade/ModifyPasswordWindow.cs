/*
 * Builds a password-change dialog in code, with no XAML. It has a new-password row, a confirm row
 * and a message row. The constructor creates the controls before InitView places them, wires the
 * left button and sets the focus. The left button runs BtnOk_Click, which checks that both inputs
 * are non-blank and equal. Only then does it set Password and close with Btn2; on any failed check
 * it writes a message into lblMsg and leaves the dialog open.
 */
using Flight.Base;
using Privotec.Interface;
using System.Windows;
using System.Windows.Controls;
using Privotec.UI.StandardWindows;
using Privotec.CompositeControl;
using Privotec.CompositeControl.Trade;
using Flight.BusinessModule;
using Privotec.UI.Controls;
using Privotec.UI;

namespace Flight.Product.MultiTrade
{
    /// <summary>
    /// 修改密码窗口
    /// </summary>
    internal class ModifyPasswordWindow : DialogWindow
    {
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; private set; }
        /// <summary>
        /// 新密码Label
        /// </summary>
        private Label lblNewPwd;
        /// <summary>
        /// 新密码输入框
        /// </summary>
        private PasswordBoxCanShow txtNewPwd;
        /// <summary>
        /// 确认密码Label
        /// </summary>
        private Label lblConfirmPwd;
        /// <summary>
        /// 确认密码输入框
        /// </summary>
        private PasswordBoxCanShow txtConfirmPwd;
        /// <summary>
        /// 消息显示
        /// </summary>
        private Label lblMsg;

        /// <summary>
        /// The fields must be created here, before InitView, because InitView sets their content
        /// and adds them to the layout.
        /// </summary>
        public ModifyPasswordWindow(Window owner) : base(DialogWindowType.DiyContent)
        {
            Title = "修改密码";
            Owner = owner;
            lblNewPwd = new Label();
            txtNewPwd = new PasswordBoxCanShow();
            lblConfirmPwd = new Label();
            txtConfirmPwd = new PasswordBoxCanShow();
            lblMsg = new Label();
            InitView();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitView()
        {
            Grid grdContent = new Grid
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            grdContent.SetResourceReference(Control.FontSizeProperty, FontKeys.Normal);
            // There are three equal-height rows: new password, confirm password and message; the
            // four equal columns are all spanned by every child.
            grdContent.AddRows(new[] { new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star) });
            grdContent.AddColumns(new[] { new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star) });

            DockPanel dockNewPwd = new DockPanel
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false,
                Margin=new Thickness(0,0,0,8)
            };

            DockPanel dockConfirmPwd = new DockPanel
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false
            };
            grdContent.AddChildFLight(dockNewPwd,column:0,row:0,columnSpan:4);
            grdContent.AddChildFLight(dockConfirmPwd,column:0,row:1,columnSpan:4);

            lblNewPwd.Content = "新密码";
            txtNewPwd.Width = 220;
            // The box is docked Right before the label is docked Left, so the order of the added
            // children matches the docking sides.
            dockNewPwd.AddChildFLight(txtNewPwd, Dock.Right);
            dockNewPwd.AddChildFLight(lblNewPwd, Dock.Left);

            lblConfirmPwd.Content = "确认密码";
            txtConfirmPwd.Width = 220;
            dockConfirmPwd.AddChildFLight(txtConfirmPwd, Dock.Right);
            dockConfirmPwd.AddChildFLight(lblConfirmPwd, Dock.Left);

            // lblMsg is the single place where all validation messages from BtnOk_Click appear.
            lblMsg.SetForegroundKey(BrushKeys.C1);
            grdContent.AddChildFLight(lblMsg,column:0,row:2,columnSpan:4);

            // Left-button clicks run BtnOk_Click, which closes the dialog itself only after
            // validation passes.
            this.OnLeftButtonClick += BtnOk_Click; 
            DiyContentControl.Content = grdContent;
            txtNewPwd.Focus();
        }

        /// <summary>
        /// 确认按钮点击事件
        /// </summary>
        private void BtnOk_Click()
        {
            // Clearing first means a message from an earlier click does not remain once the input
            // is corrected.
            lblMsg.Content = "";
            if (string.IsNullOrWhiteSpace(txtNewPwd.InputString))
            {
                lblMsg.Content = "新密码输入框为空！";
                return;
            }
            if (string.IsNullOrWhiteSpace(txtConfirmPwd.InputString))
            {
                lblMsg.Content = "确认密码输入框为空！";
                return;
            }
            // The checks run in order and only the first failure is reported. The comparison is
            // exact, so "abc" and "abc " count as different even though both pass the blank
            // checks.
            if (txtNewPwd.InputString != txtConfirmPwd.InputString)
            {
                lblMsg.Content = "确认密码与新密码不一致！";
                return;
            }
            // Password is set only on this success path and stays null if the dialog is closed any
            // other way.
            Password = txtNewPwd.InputString;
            Close(StandardDialogResult.Btn2);
        }
       
    }
}
