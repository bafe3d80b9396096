/*
 * Provides the grid editor for an account's remark: a text box that warns while typing and saves
 * when keyboard focus leaves. On each text change it opens a popup above the box when the text
 * reaches WainingCount characters or equals another account's user name. On focus loss it clears a
 * duplicate, whitespace-only or sensitive-word entry and writes the result to the account through
 * the trade account service. GirdEditTextBrokerAccount must be set for the save to happen. A
 * mouse-down hook makes the first click select the whole text.
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Jalsavan.Sdk;
using CompositeControlWindow = Privotec.CompositeControl.MessageTipWindowShow;

namespace Flight.Product
{
    /// <summary>
    /// 账户管理修改账户备注输入框
    /// </summary>
    public class MultGirdUserNameEditText : TextBox
    {
        public static readonly DependencyProperty GirdEditTextBrokerAccountProperty = DependencyProperty.Register("GirdEditTextBrokerAccount", typeof(BrokerAccount), typeof(MultGirdUserNameEditText), new PropertyMetadata(null));

        /// <summary>
        /// 账户
        /// </summary>
        public BrokerAccount GirdEditTextBrokerAccount
        {
            get { return (BrokerAccount)GetValue(GirdEditTextBrokerAccountProperty); }
            set { SetValue(GirdEditTextBrokerAccountProperty, value); }
        }

        /// <summary>
        /// WainingCount also drives MaxLength through the binding in the constructor. The box
        /// cannot hold more characters than this, so the length warning fires exactly when the
        /// limit is reached.
        /// </summary>
        public static readonly DependencyProperty WainingCountProperty = DependencyProperty.Register("WainingCount", typeof(int), typeof(MultGirdUserNameEditText), new PropertyMetadata(10));

        /// <summary>
        /// 警告的字符个数
        /// </summary>
        public int WainingCount
        {
            get { return (int)GetValue(WainingCountProperty); }
            set { SetValue(WainingCountProperty, value); }
        }

        /// <summary>
        /// Written by TextBox_TextChanged together with the popup: true while either warning
        /// applies, false otherwise.
        /// </summary>
        public static readonly DependencyProperty IsShowWarningProperty = DependencyProperty.Register("IsShowWarning", typeof(bool), typeof(MultGirdUserNameEditText), new PropertyMetadata(false));
        /// <summary>
        /// 是否显示警告
        /// </summary>
        public bool IsShowWarning
        {
            get { return (bool)GetValue(IsShowWarningProperty); }
            set { SetValue(IsShowWarningProperty, value); }
        }
        public MultGirdUserNameEditText()
        {
            // With StaysOpen false, the popup closes when a click lands outside it. Placement Top,
            // together with the PlacementTarget set below, puts it above the box.
            _popupTip = new Popup()
            {
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Slide,
                Placement = PlacementMode.Top,
                StaysOpen = false
            };

            Focusable = true;
            Style trans_style = ResourcesManager.Current.TradeResources["GirdEditTextStyle"] as Style;
            Resources.Add(typeof(TextBox), trans_style);
            this.SetResourceReference(StyleProperty, typeof(TextBox));
            // Using this control as the binding source keeps MaxLength following any later change
            // to WainingCount.
            SetBinding(MaxLengthProperty, new Binding("WainingCount") { Source = this });
            // This tip text uses the value WainingCount has during construction.
            // TextBox_TextChanged rebuilds it each time the popup opens for the length warning, so
            // a later value shows up then.
            _tbTip = new TextBlock() { Text = $"不可超过{WainingCount}个字" };
            UIElement child = PopUpTipslHelper.GetTipPopupChild(_tbTip, 124, 20);
            _popupTip.Child = child;
            _popupTip.PlacementTarget = this;
            TextChanged += TextBox_TextChanged;
            LostKeyboardFocus += MultGirdUserNameEditText_LostKeyboardFocus;
            Loaded += MultGirdUserNameEditText_Loaded;
            IsVisibleChanged += GirdEditText_IsVisibleChanged;
            SetSelectionAllOnGotFocus(this);
        }

        /// <summary>
        /// Takes focus as soon as the editor is loaded while visible, so typing can start without a
        /// click.
        /// </summary>
        private void MultGirdUserNameEditText_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs only when an account is set. The steps are: drop a name already used by a different
        /// account, turn whitespace-only text into empty, wait for the sensitive-word check, and
        /// then save whatever text remains.
        /// </summary>
        private async void MultGirdUserNameEditText_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (GirdEditTextBrokerAccount != null)
            {
                // Example: if this box edits account A and account B already has the user name
                // "abc", leaving the box with "abc" clears it. If A itself already has "abc", the
                // text is kept.
                var tempBalance = AppService.GetService<ITradeAccountService>().GetAccounts("", null, true)?.Find(o => o.UserName.Equals(Text));
                if (tempBalance != null)
                {
                    if (tempBalance.BrokerAccount != GirdEditTextBrokerAccount)
                    {
                        Text = string.Empty;
                    }
                }
                if (string.IsNullOrWhiteSpace(Text))
                {
                    Text = string.Empty;
                }
                // The save below waits for this check. A rejected entry is therefore saved as
                // empty instead of as typed, and a global warning tip is shown.
                var res = await SecurityCheckAccess.SensitiveWordCheckAsync(Jalsavan.Sdk.SecurityCheckAccessEnum.用户备注, Text);
                if (!res)
                {
                    Text = string.Empty;
                    CompositeControlWindow.GlobalTipShow("您的输入包含敏感词汇,请重新输入", "GeometryGroup.Warning");
                }
                // The save runs on every focus loss with an account, even after the text was
                // cleared above. An empty value therefore overwrites the stored name.
                AppService.GetService<ITradeAccountService>().SetAccountUserName(GirdEditTextBrokerAccount, Text);
            }
        }

        /// <summary>
        /// 鼠标操作防止鼠标第一次按下下不作全选复制操作
        /// </summary>
        /// <param name="textbox"></param>
        private void SetSelectionAllOnGotFocus(TextBox textbox)
        {
            // While the box is unfocused, a mouse-down only focuses it and is marked handled, so
            // the click cannot move the caret and undo the SelectAll done on focus. Once the box
            // is focused the hook is removed and clicks place the caret normally. Losing focus
            // attaches the hook again.
            MouseButtonEventHandler OnPreviewMouseDown = (sender, e) =>
            {
                textbox.Focus();
                e.Handled = true;
            };
            RoutedEventHandler OnLostFocus = (sender, e) =>
            {
                textbox.PreviewMouseDown += OnPreviewMouseDown;
            };

            RoutedEventHandler OnGotFocus = (sender, e) =>
            {
                textbox.SelectAll();
                textbox.PreviewMouseDown -= OnPreviewMouseDown;
            };
            textbox.PreviewMouseDown += OnPreviewMouseDown;
            textbox.LostFocus += OnLostFocus;
            textbox.GotFocus += OnGotFocus;


        }
        Popup _popupTip;

        TextBlock _tbTip;
        /// <summary>
        /// A popup is shown in its own window and does not hide with the box, so it is closed here
        /// when the editor becomes invisible.
        /// </summary>
        private void GirdEditText_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
            {
                this._popupTip.IsOpen = false;
            }
        }

        /// <summary>
        /// Checks run in priority order. Reaching the length limit comes first. Next comes a
        /// non-empty text that matches the user name of a different account, which only counts when
        /// an account is set. Otherwise the warning and popup are cleared. The tip text is replaced
        /// only when the popup is being opened, and stays as it is while already open.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = (sender as MultGirdUserNameEditText).Text;
            // The account lookup runs on every change, before it is known which branch uses it.
            var tempBalance = AppService.GetService<ITradeAccountService>().GetAccounts("", null, true)?.Find(o => o.UserName.Equals(text));
            if (text.Length >= this.WainingCount)
            {
                IsShowWarning = true;
                if (!this._popupTip.IsOpen)
                {
                    _tbTip.Text = $"不可超过{this.WainingCount}个字";
                    this._popupTip.IsOpen = true;
                }

            }
            else if (tempBalance != null && !string.IsNullOrEmpty(text) && tempBalance.BrokerAccount != this.GirdEditTextBrokerAccount && GirdEditTextBrokerAccount != null)
            {
                IsShowWarning = true;
                if (!this._popupTip.IsOpen)
                {
                    _tbTip.Text = $"不可与其它账户备注重复";
                    this._popupTip.IsOpen = true;
                }
            }
            else
            {
                IsShowWarning = false;
                _popupTip.IsOpen = false;
            }
        }


    }
}
