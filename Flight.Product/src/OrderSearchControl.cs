/*
 * Builds a filter widget for smart-trade strategies: a checkbox turns filtering on, and the 筛选
 * button opens a popup listing contract symbols and three execution statuses. Symbols come from
 * SmartTradeManager for the main broker account and are shown as SymbolCheckControl items, whose
 * clicks are forwarded back here. The chosen statuses and symbols are kept in two lists. Every
 * change to the toggle, a status or a symbol, and every reset, raises SelectChanged with the
 * toggle state and those same list instances, so subscribers hold references that keep changing
 * afterwards.
 */
using Flight.Base;
using Flight.Sdk.Business;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Flight.BusinessModule;

namespace Flight.Product
{
    public class SymbolSelectControl : StackPanel
    {
        Button _button;
        CheckBox _checkBoxIsUseSelect;
        System.Windows.Controls.Primitives.Popup _popup;
        WrapPanel _wrapPanel;
        StackPanel _stackPanelSymbol;

        /// <summary>
        /// Each list holds at most one entry per value, in the order the user ticked them; the
        /// public properties return the lists themselves, not copies.
        /// </summary>
        private List<SmartTradeStrategyStatusType> _smartTradeStrategyStatusTypes;
        public List<SmartTradeStrategyStatusType> SmartTradeStrategyStatusTypes { get { return _smartTradeStrategyStatusTypes; } }
        private List<string> _symbols;
        public List<string> Symbols { get { return _symbols; } }
        CheckBox _checkIsRunning;
        CheckBox _checkIsBreak;
        CheckBox _checkIsEnd;
        /// <summary>
        /// Casts the nullable IsChecked; the checkbox is two-state, so it reads false until the
        /// user ticks it.
        /// </summary>
        public bool IsOpenSelect { get { return (bool)_checkBoxIsUseSelect.IsChecked; } }

        public event Action<bool, List<SmartTradeStrategyStatusType>, List<string>> SelectChanged;

        public SymbolSelectControl()
        {
            _button = new Button() { Content = "筛选", Margin = new System.Windows.Thickness(2, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            _checkBoxIsUseSelect = new CheckBox() { VerticalAlignment = VerticalAlignment.Center };
            _wrapPanel = new WrapPanel() { Margin = new System.Windows.Thickness(5, 5, 0, 0), MinHeight = 40 };
            _smartTradeStrategyStatusTypes = new List<SmartTradeStrategyStatusType>();
            _symbols = new List<string>();
            InitControl();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        void InitControl()
        {
            Style styleCustom = Application.Current.Resources["CustomComboBox"] as Style;
            _button.Click += Button_Click;
            _button.Style = styleCustom;
            // The filter button stays disabled until the enabling checkbox is ticked.
            _button.IsEnabled = false;

            Orientation = System.Windows.Controls.Orientation.Horizontal;
            Children.Add(_checkBoxIsUseSelect);
            Children.Add(_button);
            _button.SetForegroundKey(IsOpenSelect ? BrushKeys.C1 : BrushKeys.C2);

            _checkBoxIsUseSelect.Click += _checkBoxIsUseSelect_Click;

            // CreatePopup must run before InitData, because SetWrapPanel writes to
            // _stackPanelSymbol, which only exists once the popup has been built.
            CreatePopup();
            InitData();
        }

        private void _checkBoxIsUseSelect_Click(object sender, RoutedEventArgs e)
        {
            // Toggling only enables or disables the button and recolours it; the stored statuses
            // and symbols are kept, so turning filtering back on restores the previous selection.
            _button.IsEnabled = IsOpenSelect;
            _button.SetForegroundKey(IsOpenSelect ? BrushKeys.C1 : BrushKeys.C2);
            SelectChanged?.Invoke(IsOpenSelect, SmartTradeStrategyStatusTypes, Symbols);
        }
        void InitData()
        {
            // Fetches the symbol list afresh on every call, so the popup reflects the current
            // strategies each time it is opened or reset.
            List<string> symbols = SmartTradeManager.GetInstance().GetSymbolList(Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount());
            SetWrapPanel(symbols);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Symbols are reloaded only when the popup opens; StaysOpen = false lets WPF close the
            // popup on a click outside it.
            if (!_popup.IsOpen)
            {
                InitData();
                _popup.IsOpen = true;
            }
        }
        private void CreatePopup()
        {
            // Anchored to the filter button and 292 wide: each symbol item takes 80 plus a 15
            // right margin, so (292 - 2 border - 5 left margin) / 95 fits three items per row.
            _popup = new System.Windows.Controls.Primitives.Popup() { PlacementTarget = _button, StaysOpen = false, Width = 292 };
            var border = new Border() { BorderThickness = new System.Windows.Thickness(1) };
            border.SetBorderBrushKey(BrushKeys.T3);

            var panel = new StackPanel() { };
            panel.SetBackgroundKey(BrushKeys.F2);

            _stackPanelSymbol = new StackPanel();
            _stackPanelSymbol.SetBackgroundKey(BrushKeys.F2);
            var txtSymbol = new TextBlock() { Text = "合约名称", FontSize = 14, Margin = new System.Windows.Thickness(5, 5, 0, 0) };
            txtSymbol.SetForegroundKey(BrushKeys.C2);
            _stackPanelSymbol.Children.Add(txtSymbol);

            _stackPanelSymbol.Children.Add(_wrapPanel);

            panel.Children.Add(_stackPanelSymbol);


            var txtStatus = new TextBlock() { Text = "执行状态", FontSize = 14, Margin = new System.Windows.Thickness(5, 5, 0, 0) };
            txtStatus.SetForegroundKey(BrushKeys.C2);
            panel.Children.Add(txtStatus);


            var spStatus = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, MinHeight = 20, Margin = new System.Windows.Thickness(5, 5, 0, 0) };
            {
                // Each status checkbox carries its SmartTradeStrategyStatusType in Tag, which
                // CheckBox_Click casts back to add or remove it.
                _checkIsRunning = new CheckBox() { Tag = SmartTradeStrategyStatusType.Running, Content = "执行中", Width = 80, Margin = new System.Windows.Thickness(0, 4, 15, 0), VerticalContentAlignment = VerticalAlignment.Center };
                _checkIsBreak = new CheckBox() { Tag = SmartTradeStrategyStatusType.Break, Content = "已暂停", Width = 80, Margin = new System.Windows.Thickness(0, 4, 15, 0), VerticalContentAlignment = VerticalAlignment.Center };
                _checkIsEnd = new CheckBox() { Tag = SmartTradeStrategyStatusType.End, Content = "已结束", Width = 80, Margin = new System.Windows.Thickness(0, 4, 15, 0), VerticalContentAlignment = VerticalAlignment.Center };
                _checkIsRunning.Click += CheckBox_Click;
                _checkIsBreak.Click += CheckBox_Click;
                _checkIsEnd.Click += CheckBox_Click;
                spStatus.Children.Add(_checkIsRunning);
                spStatus.Children.Add(_checkIsBreak);
                spStatus.Children.Add(_checkIsEnd);
            }
            panel.Children.Add(spStatus);

            var dp = new DockPanel() { Margin = new System.Windows.Thickness(0, 10, 0, 10) };
            {
                var btn = new Button() { Content = "重置", Width = 58, Height = 28, Cursor = System.Windows.Input.Cursors.Hand, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 10, 0) };
                btn.Click += BtnReset_Click;
                DockPanel.SetDock(btn, Dock.Right);
                dp.Children.Add(btn);
            }
            panel.Children.Add(dp);

            border.Child = panel;
            _popup.Child = border;
        }
        /// <summary>
        /// 重置筛选条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            _smartTradeStrategyStatusTypes.Clear();
            _symbols.Clear();
            // Setting IsChecked from code does not raise Click, so CheckBox_Click is not
            // re-entered and SelectChanged fires just once below.
            _checkIsRunning.IsChecked = _checkIsBreak.IsChecked = _checkIsEnd.IsChecked = false;
            // Rebuilding the symbol panel while _symbols is empty leaves every symbol item
            // unticked.
            InitData();
            SelectChanged?.Invoke(IsOpenSelect, SmartTradeStrategyStatusTypes, Symbols);
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.IsChecked == true)
            {
                // The Contains checks keep the list free of duplicates if the same state is
                // reported twice.
                if (!_smartTradeStrategyStatusTypes.Contains((SmartTradeStrategyStatusType)checkBox.Tag))
                {
                    _smartTradeStrategyStatusTypes.Add((SmartTradeStrategyStatusType)checkBox.Tag);
                }
            }
            else
            {
                if (_smartTradeStrategyStatusTypes.Contains((SmartTradeStrategyStatusType)checkBox.Tag))
                {
                    _smartTradeStrategyStatusTypes.Remove((SmartTradeStrategyStatusType)checkBox.Tag);
                }
            }
            SelectChanged?.Invoke(IsOpenSelect, SmartTradeStrategyStatusTypes, Symbols);
        }
        private void SetWrapPanel(List<string> symbols)
        {
            // An empty symbol list hides the whole 合约名称 section instead of showing an empty panel.
            _stackPanelSymbol.Visibility = symbols == null || symbols.Count == 0 ? Visibility.Collapsed : Visibility.Visible;

            _wrapPanel.Children.Clear();
            symbols.ForEach(o =>
            {
                var symbolCheck = new SymbolCheckControl(o) { Margin = new System.Windows.Thickness(0, 5, 15, 0) };
                // Items are rebuilt from scratch, so their ticks are restored from _symbols. With
                // _symbols holding "A" and a new list of "A" and "B", A is ticked and B is not.
                // Symbols selected earlier but absent from the new list stay in _symbols.
                symbolCheck.IsCheck = _symbols.FindIndex(x => x == o) > -1;
                symbolCheck.UpdateCheckStatus += SymbolCheckControl_UpdateSymbols;
                _wrapPanel.Children.Add(symbolCheck);
            });

        }

        private void SymbolCheckControl_UpdateSymbols(bool ischeck, string symbol)
        {
            if (ischeck)
            {
                // The same duplicate guard as for statuses, so a symbol appears at most once
                // however many times its item reports a tick.
                if (!_symbols.Contains(symbol))
                {
                    _symbols.Add(symbol);
                }
            }
            else
            {
                if (_symbols.Contains(symbol))
                {
                    _symbols.Remove(symbol);
                }
            }

            SelectChanged?.Invoke(IsOpenSelect, SmartTradeStrategyStatusTypes, Symbols);
        }
    }

    /// <summary>
    /// One symbol entry in the popup: a checkbox plus the symbol's Chinese name, reporting each
    /// tick change with the raw symbol string taken from the checkbox Tag.
    /// </summary>
    public class SymbolCheckControl : StackPanel
    {
        CheckBox _checkBox;
        TextBlock _txtSymbol;
        public event Action<bool, string> UpdateCheckStatus;
        public bool IsCheck { get { return (bool)_checkBox.IsChecked; } set { _checkBox.IsChecked = value; } }
        public SymbolCheckControl(string symbol)
        {
            _checkBox = new CheckBox() { VerticalAlignment = VerticalAlignment.Center, Margin = new System.Windows.Thickness(0, 0, 5, 0) };
            _txtSymbol = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextTrimming = System.Windows.TextTrimming.CharacterEllipsis, TextWrapping = TextWrapping.NoWrap, Width = 60d };
            // The item is 80 wide with 60 for the name; longer names are cut with an ellipsis, and
            // the tooltip set below shows the full name.
            Width = 80d;
            Orientation = System.Windows.Controls.Orientation.Horizontal;
            Children.Add(_checkBox);
            Children.Add(_txtSymbol);

            _txtSymbol.SetForegroundKey(BrushKeys.C2);
            _checkBox.Tag = symbol;

            string chineseName = new Jalsavan.Sdk.Code_F(symbol).GetChineseName();
            _txtSymbol.ToolTip = _txtSymbol.Text = chineseName;
            _checkBox.Click += _checkBox_Click;

            _txtSymbol.MouseDown += _txtSymbol_MouseDown;
        }

        private void _txtSymbol_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the name toggles the checkbox as a label would; because setting IsChecked
            // from code raises no Click, the event is raised here explicitly.
            _checkBox.IsChecked = _checkBox.IsChecked == null ? null : !_checkBox.IsChecked;
            UpdateCheckStatus?.Invoke((bool)_checkBox.IsChecked, _checkBox.Tag.ToString());
        }

        private void _checkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            // Reports the state after the click has already flipped IsChecked.
            UpdateCheckStatus?.Invoke((bool)checkBox.IsChecked, checkBox.Tag.ToString());
        }
    }
}
