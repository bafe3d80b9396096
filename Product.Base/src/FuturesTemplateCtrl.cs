/*
 * Wraps a DialogWindow used to name, delete, clear or overwrite DIY templates and layouts. Setting
 * Mode builds a fresh dialog of the matching kind, so the constructor sets DefaultName first and
 * touches Win only after Mode is assigned. In Add and Rename mode the dialog has a name box that
 * is validated on every edit. Its confirm button runs a sensitive-word check and then
 * ValidateContent before closing with Yes. RepeatTextList, SystemTemplateNameList and the flags
 * steer validation, and RepeatOrNot records whether the user confirmed an overwrite.
 */
using Privotec.CompositeControl;
using Privotec.Sdk;
using Privotec.UI.StandardWindows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Product.Base
{
    public class FuturesTemplateCtrl
    {
        public DialogWindow Win { get; private set; }
        public string DefaultName = string.Empty;
        public Window ParentWin { get; set; }  //父窗口
        private FuturesTemplateCtrlType _Mode = FuturesTemplateCtrlType.Add;
        public List<string> RepeatTextList;
        public List<string> SystemTemplateNameList;
        public bool RepeatOrNot = false;
        public bool IsAllowRepeat { get; set; } = false;
        public bool IsTemplateSave { get; set; } = true;

        public FuturesTemplateCtrl(Window owner, string title = "提示", string name = "", FuturesTemplateCtrlType mode = FuturesTemplateCtrlType.Add)
        {
            DefaultName = name;
            Mode = mode;
            Win.Title = title;
            Win.Owner = owner;
            ParentWin = owner;
            Win.OnLeftButtonClick += OnLeftButtonClick;
            Win.Closing += OnWindowClosing;
        }

        public FuturesTemplateCtrlType Mode
        {
            get { return _Mode; }
            protected set
            {
                _Mode = value;
                switch (value)
                {
                    case FuturesTemplateCtrlType.Add:
                    case FuturesTemplateCtrlType.Rename:
                        InitNormalType();
                        break;
                    case FuturesTemplateCtrlType.Delete:
                        InitDeleteType();
                        break;
                    case FuturesTemplateCtrlType.Clear:
                        InitClearType();
                        break;
                    case FuturesTemplateCtrlType.Repeat:
                        InitRepeatType();
                        break;
                    default:
                        break;
                }
            }
        }

        private string _tipMessageKey;
        public string TipMessageKey
        {
            get => _tipMessageKey;
            set
            {
                _tipMessageKey = value;
                // Only Add and Rename dialogs show the name tip, so in other modes the key is just
                // stored.
                if (Mode == FuturesTemplateCtrlType.Add || Mode == FuturesTemplateCtrlType.Rename)
                {
                    Win.TbkNameTip.SetUIText(value);
                }
            }
        }

        private void InitNormalType()
        {
            Win = new DialogWindow(DialogWindowType.SuperiorBlueHint);
            Win.LeftButtonText = "保存";
            // TipMessageKey is still null when the constructor reaches this line; setting the
            // property later updates the tip text.
            Win.TbkNameTip.SetUIText(TipMessageKey);
            // The returned task is discarded; the call only refreshes WarnText as the user types.
            Win.TbReName.TextChanged += (o, e) => ValidateContent();

            string defaultText = "";
            if (!string.IsNullOrEmpty(DefaultName))
                defaultText = DefaultName;
            Win.TbReName.Text = defaultText;
            Win.TbReName.Focus();
            // Putting the caret after the prefilled name lets the user edit it directly.
            Win.TbReName.SelectionStart = Win.TbReName.Text.Length;
        }

        private void InitDeleteType()
        {
            Win = new DialogWindow(DialogWindowType.Prompt);
            Win.LeftButtonText = "确认删除";
        }

        private void InitClearType()
        {
            Win = new DialogWindow(DialogWindowType.Prompt);
            Win.LeftButtonText = "确认清空";
            //清空时支持回车确认
            Win.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    OnLeftButtonClick();
                }
            };
        }

        private void InitRepeatType()
        {
            Win = new DialogWindow(DialogWindowType.Prompt);
            Win.LeftButtonText = "确认覆盖";
        }

        private async void OnLeftButtonClick()
        {
            if (Mode == FuturesTemplateCtrlType.Add || Mode == FuturesTemplateCtrlType.Rename)
            {
                // Only the name-entry modes pass the text through the sensitive-word check.
                // ConfigureAwait(true) resumes on the UI thread, so the dialog can be touched
                // afterwards.
                bool isValidContent = await SecurityCheckAccess.SensitiveWordCheckAsync(SecurityCheckAccessEnum.UI_FORECAST_PRICE_INPUT, Win?.TbReName?.Text)
                    .ConfigureAwait(true);
                if (!isValidContent)
                {
                    MessageTipWindowShow.GlobalTipShow("您的输入包含敏感词汇，请调整后再试", "GeometryGroup.Warning", null, 3);
                    return ;
                }
            }

            if (await ValidateContent().ConfigureAwait(true))
            {
                Win.DialogResult = StandardDialogResult.Yes;
                Win.Close();
            }
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (Mode == FuturesTemplateCtrlType.Add || Mode == FuturesTemplateCtrlType.Rename)
            {
                // This runs only for a confirmed close whose name matches an entry in
                // RepeatTextList while repeats are not allowed. ValidateContent lets such names
                // through so that the decision is made here.
                if ((sender as StandardWindow).DialogResult == StandardDialogResult.Yes
                    && RepeatTextList != null
                    && RepeatTextList.Contains(Win.TbReName.Text) && !IsAllowRepeat)
                {
                    // For layout saves, a duplicate name just keeps the dialog open with its
                    // warning and shows no overwrite prompt.
                    if (!IsTemplateSave)
                    {
                        e.Cancel = true; //退出不弹窗
                        return;
                    }
                    // A nested Repeat-mode dialog asks whether to overwrite. Answering Yes sets
                    // RepeatOrNot and lets this dialog close; any other answer cancels the close.
                    var ctrl = new FuturesTemplateCtrl(ParentWin, "提示", "", FuturesTemplateCtrlType.Repeat);
                    ctrl.Win.ContentText = $"模板\"{Win.TbReName.Text}\"已存在，确认要覆盖吗?";
                    ctrl.Win.Title = "覆盖模板";
                    var result = ctrl.Win.ShowDialog();
                    if(result == StandardDialogResult.Yes)
                    {
                        RepeatOrNot = true;
                        //到覆盖策略的方法去执行覆盖操作
                        return;
                    }
                    e.Cancel = true; //取消覆盖
                }
            }
        }
        private async Task<bool> ValidateContent()
        {
            // Confirmation-only modes have no name to check.
            if (Mode == FuturesTemplateCtrlType.Delete || Mode == FuturesTemplateCtrlType.Repeat || Mode == FuturesTemplateCtrlType.Clear)
            {
                return true;
            }

            bool isValidContent = false;
            int length = Win.TbReName.Text.Length;
            // Checks run in order and the first failure sets the warning: the characters \ / : * <
            // > |, an empty name, more than 10 characters, then a system template name. For
            // example, "A/B" fails the character check before its length is considered.
            if (Regex.IsMatch(Win.TbReName.Text, @"[\\/:*<>|]"))
            {
                Win.WarnText = "不能包含特殊字符";
            }
            else if (length <= 0)
                Win.WarnText = "名称不能为空";
            else if (length > 10)
                Win.WarnText = "名称过长";
            else if (SystemTemplateNameList != null && SystemTemplateNameList.Contains(Win.TbReName.Text))
            {
                Win.WarnText = "模板名称不能与系统模板名称相同";
            }
            else if (RepeatTextList != null && RepeatTextList.Contains(Win.TbReName.Text) && !IsAllowRepeat)
            {
                // A duplicate name still counts as valid, so the dialog can reach OnWindowClosing,
                // where the overwrite decision is made.
                Win.WarnText = (IsTemplateSave ? "模板" : "布局") + "名称已存在";
                isValidContent = true;
            }
            else
            {
                Win.WarnText = string.Empty;
                isValidContent = true;
            }
            return isValidContent;
        }


    }
}
