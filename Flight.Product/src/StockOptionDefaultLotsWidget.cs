/*
 * Builds a WPF settings page for stock-option default order lots and keeps its controls in step
 * with the StockOptionSettingManager config through ConfigAccessor.SetProperty. The constructor
 * creates the eight lot boxes from stored '|'-joined strings and lays out a five-row grid. It then
 * wires events, and RefreshRadioButton raises the radio Checked handlers, which put either the
 * contract-settings button or the percentage panel into row 2 and store the mode. The text boxes
 * and the combo box write back as they change, after clamping their values, and Refresh reloads
 * every control from config. The contract button opens a modal dialog hosting
 * DefaultOrderLotsSettingWidget.
 */
using Privotec.CompositeControl;
using Flight.Product.Controls;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Jalsavan.Sdk.AppService;
using Flight.Base;
using Flight.Sdk;
using Privotec.Sdk; 

namespace Flight.Product
{
    public class StockOptionDefaultLotsWidget : Controls.Widget, ISettingPage
    {
        private Grid gridMain;
        private Button btnDefaultLotsSet;
        /// <summary>
        /// Percentage-of-funds box, built with maxValue 100 and minValue 0; its text is stored as
        /// MoneyPercent whenever it parses as an integer.
        /// </summary>
        private Controls.FlightNumberTextBoxSpin textBoxDefalutPercent;
        private TextBox txtboxTimeFirst;
        private TextBox txtboxTimeSecond;
        private TextBox txtboxTimeThird;
        private TextBox txtboxTimeFourth;
        private TextBox txtboxPercentFirst;
        private TextBox txtboxPercentSecond;
        private TextBox txtboxPercentThird;
        private TextBox txtboxPercentFourth;
        /// <summary>
        /// A new dialog is created on every button click, so this field only refers to the latest
        /// one.
        /// </summary>
        private TradeWindow windowLotsSet;
        /// <summary>
        /// Handed to DefaultOrderLotsSettingWidget both at construction and through
        /// UpdateListSource when the dialog opens; it is public, so it can be changed before that.
        /// </summary>
        public ProductClass Product = ProductClass.StockOption;
        /// <summary>
        /// Items 0 and 1 are the two percentage bases added in InitMain; the selected index is
        /// stored as LotsType.
        /// </summary>
        private ComboBox cbLotsType;
        /// <summary>
        /// Both radios share a GroupName, so checking one unchecks the other; their state mirrors
        /// DefalutLotsType, which is 0 for this one and 1 for _rbAvailable.
        /// </summary>
        private RadioButton _rbContract = new RadioButton()
        {
            GroupName = "DefaultLots",
            Content = "按合约品种设置",
            Margin = new Thickness(5,0,5,0),
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        private RadioButton _rbAvailable = new RadioButton()
        {
            GroupName = "DefaultLots",
            Content = "按可用资金设置",
            Margin = new Thickness(5,0,5,0),
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        /// <summary>
        /// Holds the percentage row and its notes; it sits in grid row 2 only while _rbAvailable is
        /// checked, and is swapped with btnDefaultLotsSet.
        /// </summary>
        private StackPanel stackPercent = new StackPanel()
        {
            Orientation = Orientation.Vertical,
        };

        /// <summary>
        /// Order matters here: InitTextBox must run before InitMain, which docks the eight lot
        /// boxes. BindEvents must run after InitMain, because its RefreshRadioButton call raises
        /// Checked and places a control into row 2 of the grid that InitMain already built.
        /// </summary>
        public StockOptionDefaultLotsWidget()
        {
            gridMain = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(24)
            };

            btnDefaultLotsSet = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Content = "(国内合约)默认下单手数设置",
                Height = 24
            };
            textBoxDefalutPercent = new Controls.FlightNumberTextBoxSpin(maxValue: 100, minValue: 0, isSpinButtonDisplayed: true)
            {
                Text = "0",
                IsShowPopup = false,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Width = 45,
                Height = 25,
                Margin = new Thickness(0, 0, 8, 0)};
            // The application's resource dictionary is assigned as this control's own resources
            // before InitMain applies its brush and font keys.
            Resources = Application.Current.Resources;
            InitTextBox();
            InitMain();
            BindEvents();
            Content = gridMain;
        }

        private void BindEvents()
        {
            btnDefaultLotsSet.Click += ShowDefaultOrderLotsSet;
            textBoxDefalutPercent.TextChanged += TextBoxDefalutPercent_TextChanged;
            textBoxDefalutPercent.LostKeyboardFocus += OnPercentVolumeLostKeyboardFocus;
            textBoxDefalutPercent.SetValidateRule(OnPercentVolumeValidateRule,true);
            _rbContract.Checked += OnContractChecked;
            _rbAvailable.Checked += OnAvailableChecked;
            // This call must stay after the Checked subscriptions: those handlers are what fill
            // row 2 and store the mode, so calling it earlier would leave that row empty.
            RefreshRadioButton();

        }

        private void InitMain()
        {
            this.SetFontSizeKey(FontKeys.Small);
            this.SetForegroundKey(BrushKeys.DataUnchanged);
            this.SetBackgroundKey(BrushKeys.F1);

            // Five rows: a 24-pixel title row, then four auto rows. The last AddChild argument
            // below picks the row: 0 for the title, 1 for the radios, 2 for the mode-specific
            // content, 3 for the multiples and percentages, and 4 for the notes.
            gridMain.AddRows(new GridLength(24, GridUnitType.Pixel),
                GridLength.Auto,
                GridLength.Auto,
                GridLength.Auto, GridLength.Auto);

            var tbType = new TextBlock() { Text = "默认手数：", VerticalAlignment = VerticalAlignment.Center };
            gridMain.AddChild(tbType, 0, 0);

            var dockPanelRb = new DockPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = false,
                Margin = new Thickness(0, 10, 0, 8)
            };
            _rbContract.SetForegroundKey(BrushKeys.C1);
            _rbAvailable.SetForegroundKey(BrushKeys.C1);
            dockPanelRb.Children.Add(_rbContract);
            dockPanelRb.Children.Add(_rbAvailable);
            DockPanel.SetDock(_rbAvailable, Dock.Right);
            DockPanel.SetDock(_rbContract, Dock.Left);
            gridMain.AddChild(dockPanelRb, 0, 1);

            var dockpanelPercent = new DockPanel()
            {
                LastChildFill = false
            };
            var tbVolume = new TextBlock()
            {
                Text = "按可用资金百分比填写默认手数",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            var tbVolume2 = new TextBlock
            {
                Text = "%",
                VerticalAlignment = VerticalAlignment.Center
            };

            var warning = new TextBlock
            {
                Margin = new Thickness(0,2,0,0),
                Text = "启用说明：\r\n" +
                       "1、选择按可用资金百分比，默认下单手数为按可用资金的百分比计算出的手数\r\n" +
                       "2、若服务器繁忙不能及时返回最大可开仓手数时，将无法计算下单手数\r\n" +
                       "3、可用百分比填写默认下单手数仅应用于下单主窗口，下单工具条和自定义页面下单组件",
                Width = 430,
                TextWrapping = TextWrapping.WrapWithOverflow
            };
            warning.SetFontSizeKey(FontKeys.Smaller);
            warning.SetForegroundKey(BrushKeys.Gray7);

            // Each child is docked left in turn, so the label, the percent box and the "%" sign
            // sit side by side.
            dockpanelPercent.AddChildFLight(tbVolume, Dock.Left);
            dockpanelPercent.AddChildFLight(textBoxDefalutPercent, Dock.Left);
            dockpanelPercent.AddChildFLight(tbVolume2, Dock.Left);
            stackPercent.Children.Add(dockpanelPercent);
            stackPercent.Children.Add(warning);

            var stackpanel = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0, 20, 0, 0),
                VerticalAlignment = VerticalAlignment.Top,
            };

            var dockpanelLot = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            var tbLots = new TextBlock()
            {
                Text = "推荐手数倍数、百分比设置",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };

            var btnReset = new Button() { Content = "恢复默认", MinHeight = 20, MinWidth = 30, };
            btnReset.Click += ResetDefault;

            dockpanelLot.AddChildFLight(tbLots, Dock.Left);
            // With LastChildFill false, the reset button keeps its own width and sits at the right
            // edge of the row.
            dockpanelLot.AddChildFLight(btnReset, Dock.Right);

            var dockpanelTime = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 5, 0, 5)
            };
            var tbTime = new TextBlock()
            {
                Text = "手数倍数",
                VerticalAlignment = VerticalAlignment.Center,
                Width = 120
            };

            // The label has a fixed width of 120, the same as cbLotsType in the next row, so the
            // four multiple boxes line up above the four percent boxes.
            dockpanelTime.AddChildFLight(tbTime, Dock.Left);
            dockpanelTime.AddChildFLight(txtboxTimeFirst, Dock.Left);
            dockpanelTime.AddChildFLight(txtboxTimeSecond, Dock.Left);
            dockpanelTime.AddChildFLight(txtboxTimeThird, Dock.Left);
            dockpanelTime.AddChildFLight(txtboxTimeFourth, Dock.Left);

            var dockpanelType = new DockPanel()
            {
                LastChildFill = false,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            cbLotsType = new ComboBox();
            cbLotsType.Height = 25;
            cbLotsType.Width = 120;
            cbLotsType.VerticalContentAlignment = VerticalAlignment.Center;
            cbLotsType.Items.Add(new ComboBoxItem() { Content = "可用资金百分比" });
            cbLotsType.Items.Add(new ComboBoxItem() { Content = "权益资金百分比" });
            // Subscribed while no item is selected; the index is first set by Refresh or
            // ResetDefault, and each change after that is stored.
            cbLotsType.SelectionChanged += CbLotsType_SelectionChanged;

            dockpanelType.AddChildFLight(cbLotsType, Dock.Left);
            dockpanelType.AddChildFLight(txtboxPercentFirst, Dock.Left);
            dockpanelType.AddChildFLight(txtboxPercentSecond, Dock.Left);
            dockpanelType.AddChildFLight(txtboxPercentThird, Dock.Left);
            dockpanelType.AddChildFLight(txtboxPercentFourth, Dock.Left);

            stackpanel.Children.Add(dockpanelLot);
            stackpanel.Children.Add(dockpanelTime);
            stackpanel.Children.Add(dockpanelType);

            gridMain.AddChild(stackpanel, 0, 3);

            var lotNote = new TextBlock
            {
                Text = "提示：\r\n" +
                            "1.选择按照合约品种设置固定手数，默认下单手数为所设置的数值。\r\n" +
                            "2.选择按可用资金百分比，默认下单手数为按可用资金的百分比计算出的数\r\n" +
                            "值。注意的是，当服务器繁忙时，可能由于不能及时返回计算结果而无法给\r\n" +
                            "出默认下单数。",
                Margin = new Thickness(0, 25, 0, 0)
            };
            lotNote.SetForegroundKey(BrushKeys.C6);
            lotNote.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            gridMain.AddChild(lotNote, 0, 4);
        }

        private void CbLotsType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // SelectedIndex is -1 when nothing is selected, as it is right after construction;
            // that state is never written to config.
            if (comboBox.SelectedIndex != -1)
            {
                ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionDefaultLotsSettingConfig.LotsType, comboBox.SelectedIndex);
            }
        }

        private void RefreshRadioButton()
        {
            // Only a stored mode of 1 selects the funds-percentage radio; any other value falls
            // back to the contract radio.
            bool isBool = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.DefalutLotsType == 1;
            // Checked is raised only when a radio turns true, so OnAvailableChecked or
            // OnContractChecked rebuilds row 2 only if the mode actually changed.
            _rbAvailable.IsChecked = isBool;
            _rbContract.IsChecked = !isBool;
            // The percent text is reloaded here as well, because OnAvailableChecked does not run
            // when _rbAvailable was already checked.
            if (isBool)
            {
                textBoxDefalutPercent.Text = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.MoneyPercent
                    .ToString();
            }
        }
        /// <summary>
        /// 按照可用资金选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAvailableChecked(object sender, RoutedEventArgs e)
        {
            // Row 2 swap: the button is removed and the percentage panel added, so the row holds
            // only one of them; OnContractChecked reverses this.
            gridMain.Children.Remove(btnDefaultLotsSet);
            gridMain.AddChild(stackPercent, 0, 2);
            ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionDefaultLotsSettingConfig.DefalutLotsType, 1);
            // Assigning the text raises TextBoxDefalutPercent_TextChanged, which writes the same
            // MoneyPercent value back.
            textBoxDefalutPercent.Text = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.MoneyPercent.ToString();
        }

        private void OnContractChecked(object sender, RoutedEventArgs e)
        {
            gridMain.Children.Remove(stackPercent);
            gridMain.AddChild(btnDefaultLotsSet, 0,2);
            ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionDefaultLotsSettingConfig.DefalutLotsType, 0);
        }

        /// <summary>
        /// Clamps a percent box to 1..100, then saves all four percent boxes joined by '|'.
        /// Example: typing 150 sets the text to "100", which re-enters this handler; the inner call
        /// keeps 100 and saves, and the outer call then saves the same string, e.g. "30|50|80|100".
        /// </summary>
        private void Txt_TextChangedPercent(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (int.TryParse(textBox.Text, out int number))
            {
                if (number > 100)
                {
                    textBox.Text = "100";
                }
                // Both checks test the parsed number, so an entry of 0 or -5 becomes "1".
                if (number < 1)
                {
                    textBox.Text = "1";
                }
                // The caret is moved to the end so that rewriting the text does not leave it at
                // the start while typing.
                textBox.SelectionStart = textBox.Text.Length;
            }
            else
            {
                // Unparsable text, including an empty box after deleting, becomes "1"; selecting
                // it all lets the next digit typed replace it.
                textBox.Text = "1";
                textBox.SelectAll();
            }
            // The string is built from all four boxes, not just the sender, so the stored value
            // always has four parts in box order, which InitTextBox and Refresh split back by
            // index.
            var sb = new StringBuilder();
            sb.Append(txtboxPercentFirst.Text);
            sb.Append("|");
            sb.Append(txtboxPercentSecond.Text);
            sb.Append("|");
            sb.Append(txtboxPercentThird.Text);
            sb.Append("|");
            sb.Append(txtboxPercentFourth.Text);
            ConfigAccessor.SetProperty<StockOptionConfig, string>(s => s.StockOptionDefaultLotsSettingConfig.LotsPercent, sb.ToString());
        }

        /// <summary>
        /// Same flow as Txt_TextChangedPercent, but for the multiple boxes: the range is 1..10000
        /// and the result is stored as LotsMultiple, e.g. "1|2|3|5".
        /// </summary>
        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (int.TryParse(textBox.Text, out int number))
            {
                if (number > 10000)
                {
                    textBox.Text = "10000";
                }
                if (number < 1)
                {
                    textBox.Text = "1";
                }
                textBox.SelectionStart = textBox.Text.Length;
            }
            else
            {
                textBox.Text = "1";
                textBox.SelectAll();
            }
            var sb = new StringBuilder();
            sb.Append(txtboxTimeFirst.Text);
            sb.Append("|");
            sb.Append(txtboxTimeSecond.Text);
            sb.Append("|");
            sb.Append(txtboxTimeThird.Text);
            sb.Append("|");
            sb.Append(txtboxTimeFourth.Text);
            ConfigAccessor.SetProperty<StockOptionConfig, string>(s => s.StockOptionDefaultLotsSettingConfig.LotsMultiple, sb.ToString());
        }

        /// <summary>
        /// Only parsable text is stored; while an empty or partial entry is typed, the previous
        /// MoneyPercent stays in config.
        /// </summary>
        private void TextBoxDefalutPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse(textBoxDefalutPercent.Text, out int number))
            {
                ConfigAccessor.SetProperty<StockOptionConfig, int>(s => s.StockOptionDefaultLotsSettingConfig.MoneyPercent, Convert.ToInt32(textBoxDefalutPercent.Text));
            }
        }

        /// <summary>
        /// When focus leaves the box, unparsable text becomes "0", which raises TextChanged and
        /// stores MoneyPercent 0. The handler returns early if the sender is not a TextBox.
        /// </summary>
        private void OnPercentVolumeLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            if (!int.TryParse(textBox.Text, out int number))
            {
                textBox.Text = "0";
            }
        }

        /// <summary>
        /// Runs once per dialog, because it unsubscribes itself after the first Loaded. The title
        /// is set and the maximize and minimize buttons hidden only when content is present, which
        /// ShowDefaultOrderLotsSet assigns before showing the dialog.
        /// </summary>
        private void WindowDefaultSuccessLoaded(object obj, EventArgs e)
        {
            Privotec.CompositeControl.TradeWindow newRegion = obj as Privotec.CompositeControl.TradeWindow;
            if (newRegion.Content != null)
            {
                newRegion.SetTitleContent("默认下单手数设置");
                newRegion.Title = "默认下单手数设置";
                newRegion.MaximizeButton.Visibility = Visibility.Collapsed;
                newRegion.MinimizeButton.Visibility = Visibility.Collapsed;
            }
            newRegion.Loaded -= WindowDefaultSuccessLoaded;
        }

        /// <summary>
        /// Builds one lot box and sets the stored text before TextChanged is attached, so filling
        /// it at startup writes nothing to config. The type chooses Txt_TextChanged for multiples
        /// and Txt_TextChangedPercent for percentages.
        /// </summary>
        private TextBoxHotKeyControl CreateTextBox(string lots, TextBoxType type)
        {
            TextBoxHotKeyControl control = new TextBoxHotKeyControl();
            // The input method is switched off for this box, and typed text then goes through the
            // PreviewTextInput digit filter below.
            InputMethod.SetIsInputMethodEnabled(control, false);
            control.SetBackgroundKey(BrushKeys.F1);
            control.HorizontalAlignment = HorizontalAlignment.Stretch;
            control.VerticalContentAlignment = VerticalAlignment.Center;
            control.VerticalAlignment = VerticalAlignment.Stretch;
            control.TextAlignment = TextAlignment.Center;
            control.BorderThickness = new Thickness(1);
            control.Margin = new Thickness(5, 5, 5, 5);
            control.Height = 25;
            control.Width = 50;
            control.Text = lots;
            if (type == TextBoxType.Multiple)
            {
                control.TextChanged += Txt_TextChanged;
            }
            else
            {
                control.TextChanged += Txt_TextChangedPercent;
            }
            control.PreviewKeyDownAction += HotKeyHandle;
            // Any text input holding a non-digit character is marked handled and never reaches the
            // box.
            control.PreviewTextInput += (s, e) =>
                {
                    if (!isNumberic(e.Text))
                    {
                        e.Handled = true;
                        return;
                    }
                    e.Handled = false;
                };
            return control;
        }

        /// <summary>
        /// Space key presses are marked handled before they reach the box; all other keys, and the
        /// hotkeyEnum value, are ignored.
        /// </summary>
        private void HotKeyHandle(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns false for null or empty input, and true only when every char passes
        /// Char.IsDigit, which accepts any Unicode decimal digit, not just ASCII 0-9.
        /// </summary>
        private bool isNumberic(string _str)
        {
            if (String.IsNullOrEmpty(_str)) return false;
            foreach (char c in _str)
            {
                if (!Char.IsDigit(c))
                    return false;
            }
            return true;
        }

        /// <summary>
        ///  初始化
        /// </summary>
        private void InitTextBox()
        {
            // Each stored string must split into at least four parts; parts 0..3 fill the four
            // boxes from left to right.
            var multipleSetting = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsMultiple.Split('|');
            //倍数
            txtboxTimeFirst = CreateTextBox(multipleSetting[0], TextBoxType.Multiple);
            txtboxTimeSecond = CreateTextBox(multipleSetting[1], TextBoxType.Multiple);
            txtboxTimeThird = CreateTextBox(multipleSetting[2], TextBoxType.Multiple);
            txtboxTimeFourth = CreateTextBox(multipleSetting[3], TextBoxType.Multiple);
            //百分比
            var percentSetting = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsPercent.Split('|');
            txtboxPercentFirst = CreateTextBox(percentSetting[0], TextBoxType.Percent);
            txtboxPercentSecond = CreateTextBox(percentSetting[1], TextBoxType.Percent);
            txtboxPercentThird = CreateTextBox(percentSetting[2], TextBoxType.Percent);
            txtboxPercentFourth = CreateTextBox(percentSetting[3], TextBoxType.Percent);
        }

        /// <summary>
        /// Each assignment raises that box's TextChanged handler, which saves the joined string.
        /// After this runs, config holds "1|2|3|5" and "30|50|80|100", and setting index 0 stores
        /// LotsType 0 through SelectionChanged if the index changed.
        /// </summary>
        private void ResetDefault(object obj, EventArgs e) {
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

        /// <summary>
        /// Reloads every control from config. Each Text assignment fires the matching TextChanged
        /// handler, which saves the joined string of all four boxes. Until the fourth box is set,
        /// that saved string mixes new and old values; afterwards it equals the loaded one unless a
        /// value was clamped.
        /// </summary>
        public void Refresh()
        {
            // Assigning the index raises CbLotsType_SelectionChanged when it changes, which writes
            // the same LotsType back.
            cbLotsType.SelectedIndex = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsType;
            var multipleSetting = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsMultiple.Split('|');
            txtboxTimeFirst.Text = multipleSetting[0];
            txtboxTimeSecond.Text = multipleSetting[1];
            txtboxTimeThird.Text = multipleSetting[2];
            txtboxTimeFourth.Text = multipleSetting[3];
            //百分比
            var percentSetting = StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsPercent.Split('|');
            txtboxPercentFirst.Text = percentSetting[0];
            txtboxPercentSecond.Text = percentSetting[1];
            txtboxPercentThird.Text = percentSetting[2];
            txtboxPercentFourth.Text = percentSetting[3];
            RefreshRadioButton();
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so the SendCbas call after it runs only once
        /// the user has finished with the dialog.
        /// </summary>
        private void ShowDefaultOrderLotsSet(object obj, EventArgs e)
        {
            windowLotsSet = new TradeWindow(false) { Width = 430, Height = 530 ,WindowStartupLocation = WindowStartupLocation.CenterScreen};
            // Setting Owner ties the dialog to the window that hosts this page.
            windowLotsSet.Owner = Window.GetWindow(this);
            var orderLowerLimitWidget = new DefaultOrderLotsSettingWidget(Product);
            orderLowerLimitWidget.UpdateListSource(Product);
            windowLotsSet.Content = orderLowerLimitWidget;
            windowLotsSet.Loaded += WindowDefaultSuccessLoaded;
            // Double-clicks are marked handled in the tunneling phase, so elements inside the
            // window receive them already handled.
            windowLotsSet.PreviewMouseDoubleClick += (sender,arg) => { arg.Handled = true; };
            windowLotsSet.ShowDialog();
            CbasCenter.SendCbas(33,
                FKeyInput.Mouse, FMouseInput.LeftClick, "默认下单手数设置", "设置");
        }

        /// <summary>
        /// Empty text yields code -1 with a prompt message; any other text, even non-numeric text,
        /// yields code 0.
        /// </summary>
        private ResultInfo OnPercentVolumeValidateRule(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new ResultInfo(-1, "请输入手数百分比");
            }
            return new ResultInfo(0, "ok");
        }
    }
}
