/*
 * Builds a per-product settings page for the default order quantity, and writes every edit
 * straight into the trade settings that ConfigAccessor keeps for the current Product. Two radio
 * buttons pick the mode and store MoneyPercentEnabled. The contract mode shows a button that opens
 * a modal lots dialog, and the funds mode shows a single percentage box. Below that, four multiple
 * boxes and four percentage boxes are saved as '|'-joined strings, and a combo box stores
 * LotsType. The constructor creates the boxes, lays out the page and loads saved values; the
 * handlers for the radio buttons, button and percent box are attached only on the first Loaded, so
 * loading config does not trigger them.
 */
using Flight.Base;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Jalsavan.Sdk.AppService;

namespace Flight.Product
{
    /// <summary>
    /// Settings widget for one ProductClass. Every read and write passes Product to ConfigAccessor,
    /// so instances for different product classes keep separate values.
    /// </summary>
    public class DefaultLotsWidget : Controls.Widget, ISettingPage
    {
        /// <summary>
        /// Root layout. Its rows are filled by InitMain, and UpdateDefaultLotsBtnVisibility swaps
        /// one of them between btnDefaultLotsSet and stackPercent.
        /// </summary>
        Grid gridMain = new Grid()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(24)
        };

        Button btnDefaultLotsSet = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            Content = "(国内合约)默认下单手数设置",
            Height = 24,
        };

        /// <summary>
        /// Percentage of available funds used in funds mode; it starts at "0" until
        /// RefreshRadioButton or OnAvailableChecked loads the saved MoneyPercent.
        /// </summary>
        Controls.FlightNumberTextBoxSpin textBoxDefalutPercent = new Controls.FlightNumberTextBoxSpin(100, 0, true)
        {
            Text = "0",
            IsShowPopup = false,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            Width = 45,
            Height = 25,
            Margin = new Thickness(0, 0, 8, 0)
        };

        /// <summary>
        /// Multiple boxes, first to fourth; their texts are joined in this order into LotsMultiple.
        /// </summary>
        TextBox txtboxTimeFirst;
        TextBox txtboxTimeSecond;
        TextBox txtboxTimeThird;
        TextBox txtboxTimeFourth;
        /// <summary>
        /// Percentage boxes, first to fourth; their texts are joined in this order into
        /// LotsPercent.
        /// </summary>
        TextBox txtboxPercentFirst;
        TextBox txtboxPercentSecond;
        TextBox txtboxPercentThird;
        TextBox txtboxPercentFourth;

        /// <summary>
        /// Holds the most recent dialog opened by ShowDefaultOrderLotsSet; a new window is created
        /// on each click.
        /// </summary>
        TradeWindow windowLotsSet;
        ComboBox cbLotsType;

        //合约品种
        public ProductClass Product = ProductClass.Futures;

        /// <summary>
        /// The two radio buttons share a GroupName set at the end of InitMain, so checking one
        /// clears the other.
        /// </summary>
        RadioButton _rbContract = new RadioButton { Content = "按合约品种设置", Margin = new Thickness(5, 0, 5, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };
        RadioButton _rbAvailable = new RadioButton { Content = "按可用资金设置", Margin = new Thickness(5, 0, 5, 0), VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left };

        /// <summary>
        /// Panel with the percentage box and its notes; it shares a grid slot with
        /// btnDefaultLotsSet, and only one of them is shown at a time.
        /// </summary>
        StackPanel stackPercent = new StackPanel { Orientation = Orientation.Vertical, };
        /// <summary>
        /// The order matters: InitTextBox must create the eight boxes before InitMain places them,
        /// and Refresh needs cbLotsType, which InitMain creates. Refresh runs before BindEvents, so
        /// setting the radio buttons here does not save anything back through OnAvailableChecked or
        /// OnContractChecked.
        /// </summary>
        public DefaultLotsWidget(ProductClass productClass)
        {
            this.Product = productClass;
            Resources = Application.Current.Resources;
            InitTextBox();
            InitMain();
            Refresh();
            Content = gridMain;
			Loaded += DefaultLotsWidget_Loaded;
		}

		/// <summary>
		/// Set once BindEvents has run. WPF can raise Loaded again when the control is put back
		/// into a visual tree, and without this flag each repeat would attach duplicate handlers.
		/// </summary>
		private bool _eventsBound;

		private void DefaultLotsWidget_Loaded(object sender, RoutedEventArgs e)
		{
			BindEvents();
		}

		private void BindEvents()
		{
			if (_eventsBound)
			{
				return;
			}
			_eventsBound = true;

			btnDefaultLotsSet.Click += ShowDefaultOrderLotsSet;
			textBoxDefalutPercent.TextChanged += TextBoxDefalutPercent_TextChanged;
			textBoxDefalutPercent.LostKeyboardFocus += OnPercentVolumeLostKeyboardFocus;
			textBoxDefalutPercent.SetValidateRule(OnPercentVolumeValidateRule, true);
			_rbContract.Checked += OnContractChecked;
			_rbAvailable.Checked += OnAvailableChecked;
			// Runs after Refresh has set the radio buttons from config, so the first layout
			// matches the saved mode.
			UpdateDefaultLotsBtnVisibility();
		}

		#region 初始化界面
		/// <summary>
		/// Builds five rows: a 24-pixel row, three auto rows and a star row that takes the
		/// remaining height. The helper calls place the label, the mode buttons, the mode-specific
		/// slot, the multiples and percentages block, and the tips in those rows in that order.
		/// </summary>
		void InitMain()
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.SetForegroundKey(BrushKeys.DataUnchanged);
            this.SetBackgroundKey(BrushKeys.F1);
            gridMain.AddRows(
                new GridLength(24, GridUnitType.Pixel),
                GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto,
                new GridLength()
            );

            TextBlock tbDefaultNum = new TextBlock
            {
                Text = "默认手数：",
                VerticalAlignment = VerticalAlignment.Center,
            };
            // The slot numbers used with AddChild here (0, 1, 2, 3, 4) match the five rows added
            // above; slot 2 is filled later by UpdateDefaultLotsBtnVisibility.
            gridMain.AddChild(tbDefaultNum, 0, 0);

            DockPanel dpDefaultType = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = false,
                Margin = new Thickness(0, 10, 0, 8)
            };
            _rbContract.SetForegroundKey(BrushKeys.C1);
            _rbAvailable.SetForegroundKey(BrushKeys.C1);

            dpDefaultType.Children.Add(_rbContract);
            dpDefaultType.Children.Add(_rbAvailable);
            DockPanel.SetDock(_rbAvailable, Dock.Right);
            DockPanel.SetDock(_rbContract, Dock.Left);
            gridMain.AddChild(dpDefaultType, 0, 1);

            DockPanel dpPercentNum = new DockPanel() { LastChildFill = false };
            TextBlock tbPercent = new TextBlock
            {
                Text = "按可用资金百分比填写默认手数",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };

            TextBlock tbPercentUnit = new TextBlock()
            {
                Text = "%",
                VerticalAlignment = VerticalAlignment.Center,
            };

            TextBlock percentTips = new TextBlock
            {
               Margin = new Thickness(0,2,0,0),
                Text = "启用说明：\r\n1、选择按可用资金百分比，默认下单手数为按可用资金的百分比计算出的手数\r\n2、若服务器繁忙不能及时返回最大可开仓手数时，将无法计算下单手数\r\n3、可用百分比填写默认下单手数仅应用于下单主窗口，下单工具条和自定义页面下单组件",
                Width=430,
                TextWrapping = TextWrapping.WrapWithOverflow,
            };
            percentTips.SetFontSizeKey(FontKeys.Smaller);
            percentTips.SetForegroundKey(BrushKeys.Gray7);

            dpPercentNum.AddChildFLight(tbPercent);
            dpPercentNum.AddChildFLight(textBoxDefalutPercent);
            dpPercentNum.AddChildFLight(tbPercentUnit);
            stackPercent.Children.Add(dpPercentNum);
            stackPercent.Children.Add(percentTips);


            //设置
            StackPanel spBottom = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 20, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            DockPanel dpSetLots = new DockPanel
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            TextBlock tbDefaultLotsTime = new TextBlock
            {
                Text = "推荐手数倍数、百分比设置",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Button btnReset = new Button
            {
                Content = "恢复默认",
                MinHeight = 20,
                MinWidth = 30
            };
            // Attached at once rather than in BindEvents; resetting only sets box texts, and each
            // box saves itself through its own TextChanged handler.
            btnReset.Click += ResetDefault;
            dpSetLots.AddChildFLight(tbDefaultLotsTime);
            dpSetLots.AddChildFLight(btnReset, Dock.Right);
            spBottom.Children.Add(dpSetLots);

            DockPanel dpTimeLots = new DockPanel
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 5, 0, 5)
            };
            TextBlock tbDefaultTime = new TextBlock
            {
                Text = "手数倍数",
                VerticalAlignment = VerticalAlignment.Center,
                Width = 120
            };
            dpTimeLots.AddChildFLight(tbDefaultTime);
            dpTimeLots.AddChildFLight(txtboxTimeFirst);
            dpTimeLots.AddChildFLight(txtboxTimeSecond);
            dpTimeLots.AddChildFLight(txtboxTimeThird);
            dpTimeLots.AddChildFLight(txtboxTimeFourth);
            spBottom.Children.Add(dpTimeLots);

            //手数|百分比切换
            DockPanel dpPercentLots = new DockPanel
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            cbLotsType = new ComboBox() { Height = 25, Width = 120, VerticalContentAlignment = VerticalAlignment.Center };
            cbLotsType.Items.Add(new ComboBoxItem() { Content = "可用资金百分比" });
            cbLotsType.Items.Add(new ComboBoxItem() { Content = "权益资金百分比" });
            // Attached before Refresh runs, so Refresh setting SelectedIndex from config also
            // writes LotsType back through this handler.
            cbLotsType.SelectionChanged += CbLotsType_SelectionChanged;
            dpPercentLots.AddChildFLight(cbLotsType);
            dpPercentLots.AddChildFLight(txtboxPercentFirst);
            dpPercentLots.AddChildFLight(txtboxPercentSecond);
            dpPercentLots.AddChildFLight(txtboxPercentThird);
            dpPercentLots.AddChildFLight(txtboxPercentFourth);
            spBottom.Children.Add(dpPercentLots);

            gridMain.AddChild(spBottom, 0, 3);

            TextBlock tbTips = new TextBlock()
            {
                Text = "提示：\r\n1.选择按照合约品种设置固定手数，默认下单手数为所设置的数值。\r\n2.选择按可用资金百分比，默认下单手数为按可用资金的百分比计算出的数\r\n值。注意的是，当服务器繁忙时，可能由于不能及时返回计算结果而无法给\r\n出默认下单数。",
                Margin = new Thickness(0, 25, 0, 0)
            };
            tbTips.SetForegroundKey(BrushKeys.C6);
            tbTips.SetResourceReference(FontSizeProperty, FontKeys.Smaller);
            gridMain.AddChild(tbTips, 0, 4);

            // Adding the product name to the group keeps widgets for different ProductClass values
            // from clearing each other's radio buttons when they are in the same window.
            _rbContract.GroupName = "DefaultLots" + this.Product.ToString();
            _rbAvailable.GroupName = "DefaultLots" + this.Product.ToString();
        }

		/// <summary>
		/// Saves the selected index as LotsType: 0 is the first item (percentage of available
		/// funds) and 1 is the second (percentage of equity funds). Index -1 means nothing is
		/// selected and is not saved.
		/// </summary>
		private void CbLotsType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var cb = sender as ComboBox;

			if (cb.SelectedIndex == -1)
				return;

			ConfigAccessor.SetTradeSettingProperty<int>(s => s.LotsType, cb.SelectedIndex, Product);
		}

		/// <summary>
		/// Sets the radio buttons from MoneyPercentEnabled. The percent box is reloaded only when
		/// funds mode is on; otherwise it keeps whatever text it had. After BindEvents, a change of
		/// checked state here also runs the Checked handlers, which write the same flag back.
		/// </summary>
		private void RefreshRadioButton()
        {
            var enabled = ConfigAccessor.GetTradeSettingProperty<Boolean>(s => s.MoneyPercentEnabled, Product);
            _rbAvailable.IsChecked = enabled;
            _rbContract.IsChecked = !enabled;

            if (enabled)
            {
                textBoxDefalutPercent.Text = ConfigAccessor.GetTradeSettingProperty<decimal>(s => s.MoneyPercent, Product).ToString();
            }
        }


        /// <summary>
        /// Shows the percent panel first, then stores the flag, then loads the saved percentage.
        /// Setting that text raises TextBoxDefalutPercent_TextChanged, which writes the same
        /// MoneyPercent back.
        /// </summary>
        private void OnAvailableChecked(object sender, RoutedEventArgs e)
        {
            UpdateDefaultLotsBtnVisibility();
            ConfigAccessor.SetTradeSettingProperty<Boolean>(s => s.MoneyPercentEnabled, true, Product);
            textBoxDefalutPercent.Text = ConfigAccessor.GetTradeSettingProperty<decimal>(s => s.MoneyPercent, Product).ToString();
        }

        /// <summary>
        /// Switching to contract mode only clears the flag; the saved MoneyPercent is left as it is
        /// for the next switch back.
        /// </summary>
        private void OnContractChecked(object sender, RoutedEventArgs e)
        {
            UpdateDefaultLotsBtnVisibility();
            ConfigAccessor.SetTradeSettingProperty<Boolean>(s => s.MoneyPercentEnabled, false, Product);
        }

        /// <summary>
        /// Removes both candidates before adding one, because WPF throws if an element that already
        /// has a parent is added again; removing an element that is not a child does nothing. A
        /// null IsChecked counts as not checked, so the percent panel is shown.
        /// </summary>
        private void UpdateDefaultLotsBtnVisibility()
        {
            if (_rbContract.IsChecked.HasValue ? _rbContract.IsChecked.Value : false)
            {
                gridMain.Children.Remove(stackPercent);
                gridMain.Children.Remove(btnDefaultLotsSet);
                gridMain.AddChild(btnDefaultLotsSet, 0, 2);
            }
            else
            {
                gridMain.Children.Remove(btnDefaultLotsSet);
                gridMain.Children.Remove(stackPercent);
                gridMain.AddChild(stackPercent, 0, 2);
            }
        }
        #endregion

        #region 文本框操作
        /// <summary>
        /// Keeps a percentage box within 1 to 100 and then saves all four as LotsPercent. Setting
        /// Text inside this handler raises TextChanged again; the inner call finds a value in range
        /// and saves. Example: "250" becomes "100", "0" becomes "1", and an empty box becomes "1"
        /// with its text selected, so the next digit typed replaces it.
        /// </summary>
        private void Txt_TextChangedPercent(object sender, TextChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            int percent;
            if (int.TryParse(txt.Text, out percent))
            {
                if (percent > 100)
                {
                    txt.Text = "100";
                }
                if (percent < 1)
                {
                    txt.Text = "1";
                }
                // Puts the caret at the end after a clamp; replacing Text would otherwise move it
                // to the start.
                txt.SelectionStart = txt.Text.Length;
            }
            else
            {
                txt.Text = "1";
                txt.SelectAll();
            }

            // Example: boxes 30, 50, 80 and 100 save as "30|50|80|100", the format that
            // InitTextBox and Refresh split back into four parts.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(txtboxPercentFirst.Text);
            stringBuilder.Append("|");
            stringBuilder.Append(txtboxPercentSecond.Text);
            stringBuilder.Append("|");
            stringBuilder.Append(txtboxPercentThird.Text);
            stringBuilder.Append("|");
            stringBuilder.Append(txtboxPercentFourth.Text);
            ConfigAccessor.SetTradeSettingProperty<string>(s => s.LotsPercent, stringBuilder.ToString(), Product);
        }

        /// <summary>
        /// 内容变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same flow as Txt_TextChangedPercent, but for multiples in the range 1 to 10000,
            // saved as LotsMultiple. Text too long for an int, such as "99999999999", fails
            // TryParse and resets to "1".
            TextBox txt = sender as TextBox;
            int decimalDigit;
            if (int.TryParse(txt.Text, out decimalDigit))
            {
                if (decimalDigit > 10000)
                {
                    txt.Text = "10000";
                }
                if (decimalDigit < 1)
                {
                    txt.Text = "1";
                }
                txt.SelectionStart = txt.Text.Length;
            }
            else
            {
                txt.Text = "1";
                txt.SelectAll();
            }

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(txtboxTimeFirst.Text);
            stringBuilder.Append("|");
            stringBuilder.Append(txtboxTimeSecond.Text);
            stringBuilder.Append("|");
            stringBuilder.Append(txtboxTimeThird.Text);
            stringBuilder.Append("|");
            stringBuilder.Append(txtboxTimeFourth.Text);
            ConfigAccessor.SetTradeSettingProperty<string>(s => s.LotsMultiple, stringBuilder.ToString(), Product);
        }

        /// <summary>
        /// Saves on every keystroke. Text that cannot be parsed as a decimal, including an empty
        /// box, is stored as 0.
        /// </summary>
        private void TextBoxDefalutPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            decimal percent;

            ConfigAccessor.SetTradeSettingProperty<decimal>(s => s.MoneyPercent, decimal.TryParse(textBoxDefalutPercent.Text, out percent) ? percent : 0, Product);
        }

        /// <summary>
        /// When focus leaves, text that is not a whole number becomes "0". Example: "12.5" parses
        /// as a decimal above but not as an int here, so it is replaced with "0", and TextChanged
        /// then saves 0.
        /// </summary>
        void OnPercentVolumeLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            int iVolume = 0;

            if (!int.TryParse(textBox.Text, out iVolume))
                textBox.Text = "0";
        }
        #endregion

        #region 设置手数
        /// <summary>
        /// One-time setup for the dialog: it sets the title and hides the maximize and minimize
        /// buttons, then detaches itself. The window setup is skipped when no content is set, but
        /// the handler is still removed.
        /// </summary>
        void WindowDefaultSuccessLoaded(object obj, EventArgs e)
        {
            var win = obj as TradeWindow;
            if (win.Content != null)
            {
                win.SetTitleContent("默认下单手数设置");
                win.Title = "默认下单手数设置";
                win.MaximizeButton.Visibility = Visibility.Collapsed;
                win.MinimizeButton.Visibility = Visibility.Collapsed;
            }
            win.Loaded -= WindowDefaultSuccessLoaded;
        }

        #region 文本框
        /// <summary>
        /// Creates a 50 by 25 box with the IME turned off. The initial text is set before the
        /// TextChanged handler is attached, so filling the box from config does not save anything.
        /// The type decides whether the multiple (1 to 10000) or the percentage (1 to 100) handler
        /// is used.
        /// </summary>
        private TextBoxHotKeyControl CreateTextBox(string lots, TextBoxType type)
        {
            TextBoxHotKeyControl txt = new TextBoxHotKeyControl();
            InputMethod.SetIsInputMethodEnabled(txt, false);
            txt.SetBackgroundKey(BrushKeys.F1);
            txt.HorizontalAlignment = HorizontalAlignment.Stretch;
            txt.VerticalContentAlignment = VerticalAlignment.Center;
            txt.VerticalAlignment = VerticalAlignment.Stretch;
            txt.TextAlignment = TextAlignment.Center;
            txt.BorderThickness = new Thickness(1);
            txt.Margin = new Thickness(5, 5, 5, 5);
            txt.Height = 25;
            txt.Width = 50;
            txt.Text = lots;
            if (type == TextBoxType.Multiple)
            {
                txt.TextChanged += Txt_TextChanged;
            }
            else
            {
                txt.TextChanged += Txt_TextChangedPercent;
            }
            txt.PreviewKeyDownAction += HotKeyHandle;
            // Blocks any text input that is not made only of digits, so typed letters, signs and
            // decimal points never reach the box.
            txt.PreviewTextInput += (sender, e) =>
            {
                if (!isNumberic(e.Text))
                    e.Handled = true;
                else
                    e.Handled = false;
            };

            return txt;
        }

        /// <summary>
        /// Marks every Space key press as handled in these boxes.
        /// </summary>
        private void HotKeyHandle(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Returns false for null or empty input, and otherwise true only when every character
        /// passes Char.IsDigit.
        /// </summary>
        private bool isNumberic(string _str)
        {
            if (String.IsNullOrEmpty(_str))
                return false;
            for (int i = 0; i < _str.Length; i++)
            {
                if (!(Char.IsDigit(_str[i])))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each saved string must split into at least four '|'-separated parts, or indexing the
        /// fourth part throws. Must run before InitMain, which places these boxes.
        /// </summary>
        private void InitTextBox()
        {
            string[] lotsTime = ConfigAccessor.GetTradeSettingProperty<string>(s => s.LotsMultiple, Product).Split('|');
            txtboxTimeFirst = CreateTextBox(lotsTime[0], TextBoxType.Multiple);
            txtboxTimeSecond = CreateTextBox(lotsTime[1], TextBoxType.Multiple);
            txtboxTimeThird = CreateTextBox(lotsTime[2], TextBoxType.Multiple);
            txtboxTimeFourth = CreateTextBox(lotsTime[3], TextBoxType.Multiple);

            string[] lotsPercent = ConfigAccessor.GetTradeSettingProperty<string>(s => s.LotsPercent, Product).Split('|');
            txtboxPercentFirst = CreateTextBox(lotsPercent[0], TextBoxType.Percent);
            txtboxPercentSecond = CreateTextBox(lotsPercent[1], TextBoxType.Percent);
            txtboxPercentThird = CreateTextBox(lotsPercent[2], TextBoxType.Percent);
            txtboxPercentFourth = CreateTextBox(lotsPercent[3], TextBoxType.Percent);
        }

        /// <summary>
        /// Each assignment raises the box's TextChanged and saves its whole group, so the stored
        /// strings pass through mixed old and new values until the last box of each group is set,
        /// ending as "1|2|3|5" and "30|50|80|100". LotsType becomes 0 through the combo box
        /// handler.
        /// </summary>
        private void ResetDefault(object obj, EventArgs e)
        {
            txtboxTimeFirst.Text = "1";
            txtboxTimeSecond.Text = "2";
            txtboxTimeThird.Text = "3";
            txtboxTimeFourth.Text = "5";
            txtboxPercentFirst.Text = "30";
            txtboxPercentSecond.Text = "50";
            txtboxPercentThird.Text = "80";
            txtboxPercentFourth.Text = "100";
            cbLotsType.SelectedIndex = 0;
        }
        #endregion

        /// <summary>
        /// Opens a modal dialog owned by this control's window, with its contents built for the
        /// current Product. ShowDialog blocks, so the SendCbas call after it runs only once the
        /// dialog has closed.
        /// </summary>
        private void ShowDefaultOrderLotsSet(object obj, EventArgs e)
        {
            windowLotsSet = new TradeWindow(false)
            {
                Width = 430,
                Height = 530,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            windowLotsSet.Owner = Window.GetWindow(this);

            var lotsWdidget = new DefaultOrderLotsSettingWidget(Product);
            lotsWdidget.UpdateListSource(Product);

            windowLotsSet.Content = lotsWdidget;
            windowLotsSet.Loaded += new RoutedEventHandler(WindowDefaultSuccessLoaded);
            // Marks every double-click as handled in the preview phase, so no element in the
            // dialog receives it.
            windowLotsSet.PreviewMouseDoubleClick += (sender, arg) => { arg.Handled = true; };
            windowLotsSet.ShowDialog();
            CbasCenter.SendCbas((int)FCbasType.OtherClick, FKeyInput.系统按钮, FMouseInput.左键双击事件, "默认下单手数设置", "设置");
        }
        #endregion

        /// <summary>
        /// Reloads everything from config for the current Product. Because the combo box and text
        /// box handlers are already attached, each value set here runs them: the box values are
        /// clamped and the joined strings and LotsType are saved again. The radio buttons come
        /// last, through RefreshRadioButton.
        /// </summary>
        public void Refresh()
        {
            int selectIndex = ConfigAccessor.GetTradeSettingProperty<int>(s => s.LotsType, Product);
            cbLotsType.SelectedIndex = selectIndex;

            string[] lotsTime = ConfigAccessor.GetTradeSettingProperty<string>(s => s.LotsMultiple, Product).Split('|');
            txtboxTimeFirst.Text = lotsTime[0];
            txtboxTimeSecond.Text = lotsTime[1];
            txtboxTimeThird.Text = lotsTime[2];
            txtboxTimeFourth.Text = lotsTime[3];

            string[] lotsPercent = ConfigAccessor.GetTradeSettingProperty<string>(s => s.LotsPercent, Product).Split('|');
            txtboxPercentFirst.Text = lotsPercent[0];
            txtboxPercentSecond.Text = lotsPercent[1];
            txtboxPercentThird.Text = lotsPercent[2];
            txtboxPercentFourth.Text = lotsPercent[3];

            RefreshRadioButton();
        }

        /// <summary>
        /// Validation rule for the percent box: an empty value returns code -1 with a message
        /// asking for the percentage, and any other text returns 0.
        /// </summary>
        ResultInfo OnPercentVolumeValidateRule(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new ResultInfo(-1, "请输入手数百分比");

            return new ResultInfo(0, "ok");
        }
    }
}
