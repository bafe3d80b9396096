/*
 * A WPF gallery control that lets the user preview the standard pop-up window styles, try them
 * live, and get sample C# code for them. Each list-item MouseDown handler fills the description
 * runs, builds its sample window the first time, stores it in _dicWindows under a key string,
 * records that key in _constructorPara, and then calls ShowWindowStyle. ShowWindowStyle embeds the
 * sample's border and its parameter panel, then adds test and code buttons whose handlers read
 * _constructorPara when clicked. The link runs open finished example pop-ups, and Dispose closes
 * every cached sample window.
 */
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.StandardWindows;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using Privotec.Sdk;
using Privotec.Interface.Infra;
using System;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// StandardPopUITool.xaml 的交互逻辑
    /// </summary>
    public partial class StandardPopUITool : UserControl, IDisposable
    {
        /// <summary>
        /// Cache of sample windows. Each key is the exact text of the enum argument that
        /// BtnGenerateCode_Click pastes into the generated constructor call, so a key must be a
        /// valid C# expression. Each key is added only once, because every handler first checks
        /// whether its own field is null.
        /// </summary>
        private Dictionary<string, StandardWindow> _dicWindows = new Dictionary<string, StandardWindow>();
        /// <summary>
        /// Key of the sample currently shown. Every handler sets it before calling ShowWindowStyle,
        /// and the test and code buttons only exist after that call, so it is set by the time they
        /// can be clicked.
        /// </summary>
        private string _constructorPara;
        /// <summary>
        /// One field per sample. Each one stays null until its list item is first clicked and then
        /// holds the same instance that is stored in _dicWindows.
        /// </summary>
        private StandardWindow _usualDialogWin;
        private StandardWindow _renameWin;
        private StandardWindow _dialogDiyWin;
        private StandardWindow _usualTipWin;
        private StandardWindow _noButtonWin;
        private StandardWindow _globalWin;
        private StandardWindow _globalWithLinkWin;
        private StandardWindow _inforPushWithLinkWin;
        private StandardWindow _inforPushWithBtnWin;

        public StandardPopUITool()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the common message tip sample. The two runLinkWin texts must match the case labels
        /// in runLinkWin_MouseLeftButtonDown exactly, because that switch dispatches on the Run's
        /// text.
        /// </summary>
        private void lbiUsual_MouseDown(object sender, MouseButtonEventArgs e)
        {
            runLinkWin1.Text = "【首次使用条件单提示弹窗】";
            runLinkWin2.Text = "【首次使用止盈止损单提示弹窗】";
            runIntroduce.Text = "常规消息窗，最常规的消息提示弹窗，为非模态弹窗，通常位于右下角。主要包含以下元素：标题、辅助性图标、关闭按钮、正文内容、操作按钮。其中：辅助性图标可变，操作按钮至少保留一个，正文内容不宜过长。";
            runDebug.Text = "1.若不存在跳转链接，则正文内容只需设置“内容字段1”即可；若跳转链接在正文最后，则正文内容只需设置“内容字段1和2”即可；若跳转链接在正文中间，则需设置3个内容字段；然后设置合适的“跳转链接位置”。\n2.若想去除某一个按钮，则只需将其内容清空即可。\n3.若要设置窗体自动关闭，则需将“是否自动关闭”设置为“是”，再对“显示时间”设置显示几秒。";
			// The window is built only on the first click, so later clicks reuse the same instance
			// and keep any parameter changes made in the panel.
			if (_usualTipWin == null)
            {
                _usualTipWin = new MessageTipWindow(MessageTipWindowType.OnlyTextContent_Default)
                {
                    ContentPart1 = "正文内容不宜过长，简要准确说明表达的内容。正文内容不宜过长，简要准确说明表达的内容。正文内容不宜过长，简要准确说明表达的内容。"
                };

                // The key is written as the literal enum member so that generated code such as
                // "new MessageTipWindow(MessageTipWindowType.OnlyTextContent_Default)" compiles as
                // written.
                _dicWindows.Add("MessageTipWindowType.OnlyTextContent_Default", _usualTipWin);
            }
            // Set after registration, because ShowWindowStyle looks the window up in _dicWindows
            // by this key.
            _constructorPara = "MessageTipWindowType.OnlyTextContent_Default";
            ShowWindowStyle();
        }

        /// <summary>
        /// Same flow as the common tip, but the window type has no action buttons, so only
        /// ContentPart1 is preset.
        /// </summary>
        private void lbiNoButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            runLinkWin1.Text = "【成交回报弹窗】";
            runLinkWin2.Text = "【交易登录状态反馈弹窗】";
			runIntroduce.Text = "无按钮弹窗，通常为各类操作反馈提示弹窗，无需用户进行逻辑交互，为非模态弹窗，位于右下角。主要包含以下元素：标题、辅助性图标、关闭按钮、正文内容。其中：辅助性图标可变，正文内容不宜过长。";
            runDebug.Text = "1.若不存在跳转链接，则正文内容只需设置“内容字段1”即可；若跳转链接在正文最后，则正文内容只需设置“内容字段1和2”即可；若跳转链接在正文中间，则需设置3个内容字段；然后设置合适的“跳转链接位置”。\n2.若要设置窗体自动关闭，则需将“是否自动关闭”设置为“是”，再对“显示时间”设置显示几秒。";
            if (_noButtonWin == null)
            {
                _noButtonWin = new MessageTipWindow(MessageTipWindowType.OnlyTextContent_NoActionButton)
                {
                    ContentPart1 = "正文内容不宜过长，简要准确说明表达的内容。正文内容不宜过长，简要准确说明表达的内容。"
				};

                _dicWindows.Add("MessageTipWindowType.OnlyTextContent_NoActionButton", _noButtonWin);
            }
            _constructorPara = "MessageTipWindowType.OnlyTextContent_NoActionButton";
            ShowWindowStyle();
        }

        /// <summary>
        /// Global tip sample without a link. It shows only a title, so Title is the only preset
        /// value.
        /// </summary>
        private void lbiGlobal_MouseDown(object sender, MouseButtonEventArgs e)
        {
            runLinkWin1.Text = "【板块上限提示】";
            runLinkWin2.Text = "【板块名称重复提示】";
			runIntroduce.Text = "全局提示窗-无跳转，通常做为全局提示，相对无按钮提示弹窗，其具有更明显的提示效果，为非模态弹窗，位于屏幕中间。主要包含以下元素：标题、辅助性图标、关闭按钮。其中：辅助性图标可变。";
            runDebug.Text = "若要设置窗体自动关闭，则需将“是否自动关闭”设置为“是”，再对“显示时间”设置显示几秒。";
            if (_globalWin == null)
            {
                _globalWin = new MessageTipWindow(MessageTipWindowType.OnlyHeader_NoUrl)
                {
                    Title = "仅标题无附属文案"
                };

                _dicWindows.Add("MessageTipWindowType.OnlyHeader_NoUrl", _globalWin);
            }
            _constructorPara = "MessageTipWindowType.OnlyHeader_NoUrl";
            ShowWindowStyle();
        }

        private void lbiGlobalWithLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            runIntroduce.Text = "全局提示窗-含跳转，通常做为全局提示，相对全局提示窗-无跳转，其还具备跳转链接功能，为非模态弹窗，位于屏幕中间。主要包含以下元素：标题、辅助性图标、关闭按钮、正文内容。其中：辅助性图标可变。";
            runDebug.Text = "1.若不存在跳转链接，则正文内容只需设置“内容字段1”即可；若跳转链接在正文最后，则正文内容只需设置“内容字段1和2”即可；若跳转链接在正文中间，则需设置3个内容字段；然后设置合适的“跳转链接位置”。\n2.若要设置窗体自动关闭，则需将“是否自动关闭”设置为“是”，再对“显示时间”设置显示几秒。";
			
            runLinkWin1.Text = "【分享画线弹窗】";
            // Cleared so the second link text from a previously selected item does not stay
            // visible.
            runLinkWin2.Text = "";

            if (_globalWithLinkWin == null)
            {
                // HyperlinkLocation.LastRight puts the link after the body text, which here is
                // just ContentPart1.
                _globalWithLinkWin = new MessageTipWindow(MessageTipWindowType.HeaderWithLink)
                {
                    Title = "标题文案",
                    ContentPart1 = "点击跳转",
                    HyperlinkLocation = HyperlinkLocation.LastRight,
                };

                _dicWindows.Add("MessageTipWindowType.HeaderWithLink", _globalWithLinkWin);
            }
            _constructorPara = "MessageTipWindowType.HeaderWithLink";
            ShowWindowStyle();
        }

		private void lbiInforPushWithLink_MouseDown(object sender, MouseButtonEventArgs e)
		{
			runLinkWin1.Text = "【自选公告弹窗】";
			runLinkWin2.Text = "【远航推送弹出】";
			runIntroduce.Text = "咨询推送窗-链接跳转，通常作为咨询类、信息类内容推送，为非模态弹窗，位于右下角。主要包含以下元素：标题、关闭按钮、正文内容。";
            runDebug.Text = "1.必有跳转链接，且跳转链接固定在后边，不可调。\n2.正文内容不可超过四行，超过内容会被省略代替。\n3.若要设置窗体自动关闭，则需将“是否自动关闭”设置为“是”，再对“显示时间”设置显示几秒。";

            if (_inforPushWithLinkWin == null)
			{
				// ContentPart2 holds the link text, which sits after ContentPart1 in this window
				// type.
				_inforPushWithLinkWin = new MessageTipWindow(MessageTipWindowType.InforPushWithLink)
				{
					Title = "独家资金：今日主力买进前10股",
					ContentPart1 = "正文内容不宜过长，简要准确说明表达的内容。正文内容不宜过长，简要准确说明表达的内容。最多四行多余的文案会被省略省略",
					ContentPart2 = "查看详情"
				};

				_dicWindows.Add("MessageTipWindowType.InforPushWithLink", _inforPushWithLinkWin);
			}
			_constructorPara = "MessageTipWindowType.InforPushWithLink";
			ShowWindowStyle();
		}

		private void lbiInforPushWithBtn_MouseDown(object sender, MouseButtonEventArgs e)
		{
			runLinkWin1.Text = "【成交点标注引导弹窗】";
			runLinkWin2.Text = "【LEVEL2到期提示弹窗】";
			runIntroduce.Text = "咨询推送窗-按钮跳转，通常作为咨询类、信息类内容推送，为非模态弹窗，位于右下角。主要包含以下元素：标题、关闭按钮、正文内容、操作按钮。";
            runDebug.Text = "1.正文内容不可超过四行，超过内容会被省略代替。\n2.若要设置窗体自动关闭，则需将“是否自动关闭”设置为“是”，再对“显示时间”设置显示几秒。";

            if (_inforPushWithBtnWin == null)
			{
				// LeftButtonText supplies the single action button of this push window.
				_inforPushWithBtnWin = new MessageTipWindow(MessageTipWindowType.InforPushWithBtn)
				{
					Title = "LEVEL2到期提示",
					ContentPart1 = "到期提示内容，到期提示内容，到期提示内容，到期提示内容，到期提示内容，到期提示内容，最多四行多余的文案会被省略",
					LeftButtonText = "前往查看"
				};

				_dicWindows.Add("MessageTipWindowType.InforPushWithBtn", _inforPushWithBtnWin);
			}
			_constructorPara = "MessageTipWindowType.InforPushWithBtn";
			ShowWindowStyle();
		}

		/// <summary>
		/// Dialog samples use DialogWindow with a DialogWindowType instead of a MessageTipWindow
		/// type. BtnTest_Click handles both families.
		/// </summary>
		private void lbiUsualDialog_MouseDown(object sender, MouseButtonEventArgs e)
        {
            runLinkWin1.Text = "【退出账号提示】";
            runLinkWin2.Text = "【切换期权下单提示】";
			runIntroduce.Text = "常规对话窗，通常为用户在交易或行情操作时进行纯文本提示，大多为模态弹窗，位于屏幕中间或依赖操作对象的位置。主要包含以下元素：标题、关闭按钮、正文内容、操作按钮。可选元素：标题辅助图标、标题辅助文本、不再提示选框";
            runDebug.Text = "1.若要启用辅助标题，则需将“提示类型”调为文字；若启用辅助图标并启用图标的ToolTip，则需将“提示类型”调为图标\n2.若想去除某一个按钮，则只需将其内容清空即可。\n3.若要启用“不再提示选框”，则需将“是否含不再提示”选为“是”";
			if (_usualDialogWin == null)
            {
                _usualDialogWin = new DialogWindow(DialogWindowType.OnlyTextContent)
                {
                    ContentText = "正文内容不宜过长，简要准确说明表达的内容。正文内容不宜过长，简要准确说明表达的内容。正文内容不宜过长，简要准确说明表达的内容。",
                };

                _dicWindows.Add("DialogWindowType.OnlyTextContent", _usualDialogWin);
            }
            _constructorPara = "DialogWindowType.OnlyTextContent";
            ShowWindowStyle();
        }

        private void lbiRename_MouseDown(object sender, MouseButtonEventArgs e)
        {
            runLinkWin1.Text = "【新建板块】";
            runLinkWin2.Text = "【自定义布局重命名】";
			runIntroduce.Text = "命名对话窗，为自定义对话框的一种模板，常用于重命名或新建模块起名。位于屏幕中间或依赖操作对象的位置。主要包括以下元素：命名提示文本、命名TextBox、字数提示文本、输入错误提示文本、关闭按钮、操作按钮。可选元素：标题辅助图标、标题辅助文本";
            runDebug.Text = "1.若要启用辅助标题，则需将“提示类型”调为文字；若启用辅助图标并启用图标的ToolTip，则需将“提示类型”调为图标\n2.若想去除某一个按钮，则只需将其内容清空即可。";
			
			if (_renameWin == null)
            {
                // The field is typed StandardWindow, so the casts below are needed to reach
                // TbReName, WarnText and MaxNameLength, which belong to DialogWindow.
                // MaxNameLength 10 caps the sample name input.
                _renameWin = new DialogWindow(DialogWindowType.Rename)
                {
                    Title = "重命名",
                    ContentText = "请输入XXX的名称",
				};
                (_renameWin as DialogWindow).TbReName.Text = "名称";
                (_renameWin as DialogWindow).WarnText = @"请输入合法字符！";
                (_renameWin as DialogWindow).MaxNameLength = 10;

                _dicWindows.Add("DialogWindowType.Rename", _renameWin);
            }
            _constructorPara = "DialogWindowType.Rename";
            ShowWindowStyle();
        }

        private void lbiDialogDiy_MouseDown(object sender, MouseButtonEventArgs e)
        {
            runLinkWin1.Text = "【下单操作确认弹窗】";
            runLinkWin2.Text = "【多屏方案保存提示弹窗】";
			runIntroduce.Text = "自定义弹窗，通常为对话弹窗内含有许多逻辑交互内容，需要根据应用场景对内容进行定制，大多为模态弹窗，位于屏幕中间或依赖操作对象的位置。主要包含以下元素：标题、关闭按钮、自定义控件、操作按钮。可选元素：标题辅助图标、标题辅助文本、不再提示选框";
            runDebug.Text = "1.若要启用辅助标题，则需将“提示类型”调为文字；若启用辅助图标并启用图标的ToolTip，则需将“提示类型”调为图标\n2.若想去除某一个按钮，则只需将其内容清空即可。\n3.若要启用“不再提示选框”，则需将“是否含不再提示”选为“是”";
            if (_dialogDiyWin == null)
            {
                // The custom-content dialog starts with no preset values.
                _dialogDiyWin = new DialogWindow(DialogWindowType.DiyContent);

                _dicWindows.Add("DialogWindowType.DiyContent", _dialogDiyWin);
            }
            _constructorPara = "DialogWindowType.DiyContent";
            ShowWindowStyle();
        }

        /// <summary>
        /// Builds the right-hand area for the current sample. The preview and the parameter panel
        /// come from the window through ICommonControlsGettable, and the test and code buttons are
        /// appended to that parameter panel.
        /// </summary>
        private void ShowWindowStyle()
        {
            // Returns early if the cached entry is null. An unknown key would instead throw
            // KeyNotFoundException from the dictionary indexer.
            if (_dicWindows[_constructorPara] == null)
            {
                return;
            }

            // Both window families are used through ICommonControlsGettable, so this method does
            // not need to know which concrete type it has.
            contentControl.Content = (_dicWindows[_constructorPara] as ICommonControlsGettable).GetBorderFromWindow();

            StackPanel spPara = (_dicWindows[_constructorPara] as ICommonControlsGettable).GetParaControls();
            paraControl.Content = spPara;
            Button btnTest = new Button()
            {
                Content = "弹窗测试",
                Width = 100,
            };

            Button btnGenerateCode = new Button()
            {
                Content = "生成代码",
                Width = 100,
            };

            // The handlers look up _constructorPara when clicked, not when the buttons are
            // created, so they always act on the sample that is currently selected.
            btnTest.Click += BtnTest_Click;
            btnGenerateCode.Click += BtnGenerateCode_Click;

            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            sp.Children.Add(btnTest);
            sp.Children.Add(btnGenerateCode);

            // The buttons go into the same StackPanel that was returned for the parameters, so
            // they appear below the parameter editors.
            spPara.Children.Add(sp);
        }

        /// <summary>
        /// Creates a fresh window of the sample's runtime type instead of showing the embedded
        /// preview. It passes the window-type enum and the current ViewModel, so the live window
        /// shows the values edited in the panel.
        /// </summary>
        private void BtnTest_Click(object sender, RoutedEventArgs e)
        {
            Type type = _dicWindows[_constructorPara].GetType();

            object[] objArrayConstructorParas = new object[2];
            // A DialogWindow supplies DialogWindowType and a MessageTipWindow supplies
            // MessageTipWindowType. Either way the argument array is (type enum, view model).
            if (_dicWindows[_constructorPara] is DialogWindow)
            {
                objArrayConstructorParas[0] = (_dicWindows[_constructorPara] as DialogWindow).DialogWindowType;
                objArrayConstructorParas[1] = (_dicWindows[_constructorPara] as DialogWindow).ViewModel;
            }
            else if (_dicWindows[_constructorPara] is MessageTipWindow)
            {
                objArrayConstructorParas[0] = (_dicWindows[_constructorPara] as MessageTipWindow).MessageTipWindowType;
                objArrayConstructorParas[1] = (_dicWindows[_constructorPara] as MessageTipWindow).ViewModel;
            }

            // Activator.CreateInstance chooses the constructor that matches the runtime types of
            // the two arguments. The "as Window" cast turns a non-Window result into null, in
            // which case nothing is shown.
            Window newWin = Activator.CreateInstance(type, objArrayConstructorParas) as Window;
            if (newWin != null)
            {
                newWin.Show();
            }
        }

        /// <summary>
        /// Writes C# source text into tbkCode that rebuilds the current sample: a view-model object
        /// initializer followed by the window construction.
        /// </summary>
        private void BtnGenerateCode_Click(object sender, RoutedEventArgs e)
        {
            if (_dicWindows[_constructorPara] == null)
            {
                return;
            }
            tbkCode.Document.Blocks.Clear();
            // GetViewModelInfo returns property names mapped to value text, plus a "ClassName"
            // entry that names the view-model type. The indexer on the next line throws if
            // "ClassName" is missing.
            Dictionary<string, string> dicPara = (_dicWindows[_constructorPara] as ICommonControlsGettable).GetViewModelInfo();
            string className = dicPara["ClassName"];
            string strWindowInitType = _dicWindows[_constructorPara].GetType().Name;

            // ClassName is removed so that only property assignments remain to be written. Values
            // are inserted as given, so any quoting comes from GetViewModelInfo.
            dicPara.Remove("ClassName");

            if (dicPara.Count == 0 && _constructorPara == null)
            {
                tbkCode.Document.Blocks.Add(new Paragraph(new Run($"{strWindowInitType} window = new {strWindowInitType}();")));
                return;
            }

            // With no properties, a single constructor call is written that takes only the enum
            // key, for example "new DialogWindow(DialogWindowType.DiyContent)".
            if (dicPara.Count == 0)
            {
                tbkCode.Document.Blocks.Add(new Paragraph(new Run($"{strWindowInitType} window = new {strWindowInitType}({_constructorPara});")));
                return;
            }

            Paragraph paragraph = new Paragraph();
            tbkCode.Document.Blocks.Add(paragraph);
            paragraph.Inlines.Add(new Run($"{className} viewModel = new {className}()\n"));
            paragraph.Inlines.Add(new Run("{\n"));
            // The count goes down so that only the last entry is written without a trailing comma.
            // With Title and ContentPart1, the Title line is written when count is 2 and gets a
            // comma, and the ContentPart1 line is written when count is 1 and has none.
            int count = dicPara.Count;
            foreach (KeyValuePair<string, string> kvp in dicPara)
            {
                if (count == 1)
                {
                    paragraph.Inlines.Add(new Run($"\t{kvp.Key} = {kvp.Value}\n"));
                }
                else
                {
                    paragraph.Inlines.Add(new Run($"\t{kvp.Key} = {kvp.Value},\n"));
                }
                count--;
            }
            paragraph.Inlines.Add(new Run("};\n"));
            // The constructor call reuses the key text as the first argument, for example
            // "MessageTipWindow window = new MessageTipWindow(MessageTipWindowType.HeaderWithLink,
            // viewModel);".
            if (_constructorPara != null)
            {
                paragraph.Inlines.Add(new Run($"{strWindowInitType} window = new {strWindowInitType}({_constructorPara}, viewModel);"));
                return;
            }
            paragraph.Inlines.Add(new Run($"{strWindowInitType} window = new {strWindowInitType}(null, viewModel);"));
        }

        /// <summary>
        /// Opens a real example pop-up chosen by the text of the clicked Run. Text that matches no
        /// case does nothing.
        /// </summary>
        private void runLinkWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Run)
            {
                string tips = (sender as Run).Text;
                switch (tips)
                {
                    case "【首次使用条件单提示弹窗】":
                        CompositeControl.MessageTipWindowShow.DefaultShow("条件单在云端运行", "关闭软件后，条件单仍然生效。", "不再提示", "", "GeometryGroup.Warning");
                        break;
                    case "【首次使用止盈止损单提示弹窗】":
                        CompositeControl.MessageTipWindowShow.DefaultShow("止盈止损单在云端运行", "关闭软件后，止盈止损单仍然生效。", "不再提示", "", "GeometryGroup.Warning");
                        break;

					case "【板块上限提示】":
                        CompositeControl.MessageTipWindowShow.GlobalTipShow("板块个数已达上限", TipIconKeys.Warning);
                        break;

                    case "【板块名称重复提示】":
                        CompositeControl.MessageTipWindowShow.GlobalTipShow("板块名称重复", TipIconKeys.Warning);
                        break;

					case "【成交点标注引导弹窗】":
                        CompositeControl.MessageTipWindowShow.InforPushShow("复盘神器 成交点标注已上线", "当日分时成交标注点，操作记录一目了然。\n历史日K标记买卖平点，复盘总结，完善交易策略。", HeaderIcon.Promotion, "一键开启");
                        break;

                    case "【退出账号提示】":
                        DialogWindowShow.Show("您确定要退出，更换其他账号登录吗？", "提示", "确定", "取消");
                        break;

                    case "【切换期权下单提示】":
                        // The "do not remind" result comes back through the out parameter and is
                        // discarded here.
                        DialogWindowShow.NoTipShow("确认切换到期权下单？", out bool _, headerText: "提示", fButtonText: "确认");
                        break;

                    case "【新建板块】":
                        // CreateNewBlockCtrl provides a ready rename dialog. ShowDialog is modal,
                        // so this handler blocks until the dialog closes.
                        DialogWindow nameDlg = new CreateNewBlockCtrl().ReNameWindow;
                        nameDlg.Title = "新建板块";
                        nameDlg.ShowDialog();
                        break;

                    case "【自定义布局重命名】":
                        // Reuses the same rename dialog but overrides the title, the prompt and
                        // the initial name to demonstrate layout renaming.
                        DialogWindow diyDlg = new CreateNewBlockCtrl().ReNameWindow;
                        diyDlg.Title = "重命名";
                        diyDlg.ContentText = "请输入布局名称";
                        diyDlg.TbReName.Text = "日内交易";
                        diyDlg.ShowDialog();
                        break;
                }
            }
        }

        /// <summary>
        /// Closes every cached sample window. The disposing flag is not read, so both call paths do
        /// the same thing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            foreach (StandardWindow window in _dicWindows.Values)
            {
                (window as Window).Close();
            }
        }

        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”中。
            Dispose(disposing: true);
            // Tells the runtime not to run a finalizer for this object after explicit disposal.
            GC.SuppressFinalize(this);
        }
    }
}
