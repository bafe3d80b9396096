/*
 * Provides a contract-code search box with a dropdown of matches and an optional main-contract
 * lock button. Typing runs RequestCodes, which filters the quote contract list by product class or
 * by the merged-mode search strategy, fills the result popup and commits an exact match. Enter, a
 * click in the list or a main-code event commits a code through SetText, which raises CodeChanged.
 * The shared _isChangingBySelf flag keeps these programmatic writes from starting a new search.
 * Lock state is stored in the user managers and broadcast through the console event service, and
 * Dispose removes the subscriptions.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Sdk;
using Privotec.Api.Quotes;
using Privotec.BusinessModule;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Flight.Product.Controls
{
    public class FlightSecuritySearch : Widget, IDisposable
    {
        /// <summary>
        /// Result list shown in layout_popup; its MainListBox selection drives Enter, Up and Down
        /// and the exact-match commit in RequestCodes.
        /// </summary>
        FlightCodeResults searchResult;
        Popup layout_popup;
        System.Windows.Controls.Grid root;
        System.Windows.Controls.ColumnDefinition column;
        System.Windows.Controls.ColumnDefinition second_column;
        System.Windows.Controls.RowDefinition row;
        public Privotec.CompositeControl.TextBoxHotKeyControl txtMain;
        System.Windows.Controls.Label lblLockImage;
        PrivotecIcon iconLock;
        PrivotecIcon iconUnlock;
        /// <summary>
        /// True only while SetText writes the text, so TxtMain_TextChanged treats that write as
        /// programmatic and skips the search.
        /// </summary>
        private bool _isChangingBySelf;

        public string ContractCode { get; set; }

        public event Action<Jalsavan.Sdk.Code_F> CodeChanged;

        /// <summary>
        /// MainCodeEqualType.None stops Current_MainCodeChanged from rewriting the text.
        /// </summary>
        public MainCodeEqualType EqualType { get; set; }
        public bool CatchSpaceHotKey { get; set; }

        public Flight.Base.ProductClass ProductClass { get; set; }
        public FlightControllType FlightControllType { get; set; }

        /// <summary>
        /// When true, a contract matches if its symbol or name contains the typed text; otherwise
        /// only a prefix match counts.
        /// </summary>
        public bool IsAllMatch { get; set; }

        /// <summary>
        /// A code box with its result popup; isShowLock adds the main-contract lock button, which
        /// alone follows the lock events, so a dialog's box is never disabled by the lock.
        /// </summary>
        public FlightSecuritySearch(bool isShowLock, ProductClass productClass = ProductClass.All, FlightControllType flightControllType = FlightControllType.FutureOption)
        {
            ProductClass = productClass;
            FlightControllType = flightControllType;
            BorderThickness = new Thickness(1);
            SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);

            txtMain = new Privotec.CompositeControl.TextBoxHotKeyControl { BorderThickness = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
            txtMain.PreviewKeyDownAction += TxtMain_PreviewKeyDownAction;
            txtMain.TextChanged += TxtMain_TextChanged;
            iconLock = new PrivotecIcon("GeometryGroup.DiyLock") { Width = 12, Height = 12 };
            iconUnlock = new PrivotecIcon("GeometryGroup.DiyUnLock") { Width = 12, Height = 12 };
            lblLockImage = new System.Windows.Controls.Label { Content = iconUnlock, Padding = new Thickness(4, 0, 4, 0), VerticalContentAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
            lblLockImage.Visibility = isShowLock ? Visibility.Visible : Visibility.Collapsed;
            lblLockImage.MouseLeftButtonDown += LockImage_MouseDown;

            root = new System.Windows.Controls.Grid();
            column = new System.Windows.Controls.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            second_column = new System.Windows.Controls.ColumnDefinition { Width = GridLength.Auto };
            row = new System.Windows.Controls.RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            root.ColumnDefinitions.Add(column);
            root.ColumnDefinitions.Add(second_column);
            root.RowDefinitions.Add(row);
            root.Children.Add(txtMain);
            System.Windows.Controls.Grid.SetColumn(lblLockImage, 1);
            root.Children.Add(lblLockImage);

            searchResult = new FlightCodeResults();
            searchResult.CodeSelected += SearchResult_CodeSelected;
            // StaysOpen false closes the result list when the user clicks elsewhere.
            layout_popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false, Child = searchResult };
            // Binding MinWidth to this control's ActualWidth makes the dropdown at least as wide
            // as the box.
            searchResult.SetBinding(MinWidthProperty, new System.Windows.Data.Binding(nameof(ActualWidth)) { Source = this });
            Content = root;

            MouseEnter += Border_MouseEnter;
            MouseLeave += Border_MouseLeave;
            GotFocus += Border_GotFocus;
            LostFocus += Border_LostFocus;

            var consoleEvent = AppService.GetService<IConsoleEventService>();
            // This subscription is made for every instance, with or without the lock button, and
            // is removed in Dispose.
            consoleEvent.MainCodeChanged += Current_MainCodeChanged;
            if (isShowLock)
            {
                consoleEvent.ChangeHotKeyExplain += UpdateHotKeytoText;
                consoleEvent.OnLockCodeEvent += ChangeLockState;
                consoleEvent.OnStockOptionLockCodeEvent += Instance_OnStockOptionOnLockCodeEvent;
                // The stock types read their own stored flag here; the futures box takes the
                // futures flag.
                Instance_OnStockOptionOnLockCodeEvent(UserManager.Current.IsMainCodeLocked);
            }
        }

        /// <summary>
        /// True when the text is a valid code (see KeyBoardControlPublicMethod.IsTextBadCode).
        /// </summary>
        public bool IsTextBadCode(out Jalsavan.Sdk.Code_F code)
        {
            return KeyBoardControlPublicMethod.IsTextBadCode(this, out code);
        }

        /// <summary>
        /// Handles keys before the text box does. Space passes through untouched unless
        /// CatchSpaceHotKey is set, so it can still be typed. The open-order and lock hotkeys are
        /// consumed. Otherwise, while the result list is visible and has items, Enter commits the
        /// selected item and Up and Down move the selection.
        /// </summary>
        private void TxtMain_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (e.Key == Key.Space && !this.CatchSpaceHotKey)
            {
                return;
            }
            if (hotkeyEnum == HotkeyEnum.OpenOrder)
            {
                // Only a standalone manager product with its trade window showing hides that
                // window and forwards the hotkey; in every other case the key falls through
                // unhandled.
                if ((!AppManager.GetInstance().Embed && AppManager.GetInstance().TradeMainWindow.IsVisible) && ApiController.Instance.ProductType == ProductType.ManagerProduct)
                {
                    AppManager.GetInstance().TradeMainWindow.Visibility = Visibility.Hidden;
                    this.layout_popup.IsOpen = false;
                    e.Handled = true;
                    HotKeyManager.SendAction(hotkeyEnum);
                    return;
                }
            }
            else if (hotkeyEnum == HotkeyEnum.MainContractLock)
            {
                Jalsavan.Sdk.AppService.ConsoleEvent.InvokeTradeShortCut(HotkeyEnum.MainContractLock);
                e.Handled = true;
                return;
            }
            else if (searchResult.MainListBox.IsVisible && searchResult.MainListBox.Items.Count > 0)
            {
                if (e.Key == Key.Enter)
                {
                    var item = this.searchResult.MainListBox.SelectedItem;
                    if (item != null)
                    {
                        this.layout_popup.IsOpen = false;
                        var code = item as ListBoxItem;
                        // The list item's Tag holds the code string, which is parsed and written
                        // back through SetText.
                        Jalsavan.Sdk.Code_F code_f = new Jalsavan.Sdk.Code_F((code.Tag as string));
                        SetText(code_f);
                    }
                }
                else if (e.Key == Key.Down)
                {
                    // Down only advances from an existing selection and moves focus into the
                    // result list; with nothing selected it does nothing.
                    if (this.searchResult.MainListBox.SelectedIndex != -1)
                    {
                        this.searchResult.Focus();
                        this.searchResult.MainListBox.SelectedIndex = this.searchResult.MainListBox.SelectedIndex + 1;
                    }
                }
                else if (e.Key == Key.Up)
                {
                    if (this.searchResult.MainListBox.SelectedIndex > 0)
                    {
                        this.searchResult.MainListBox.SelectedIndex = this.searchResult.MainListBox.SelectedIndex - 1;
                    }
                }
            }
        }

        public void SetPopResult(List<string> codes)
        {
            searchResult.SetResult(codes, string.Empty);
            layout_popup.IsOpen = true;
        }

        /// <summary>
        /// Runs as an async void handler, so the popup opens only after RequestCodes has filled the
        /// list, and only if the list is not empty.
        /// </summary>
        private async void TxtMain_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsVisible || _isChangingBySelf)
            {
                // Programmatic or hidden changes run no search; if the box has focus, the caret is
                // moved to the end of the new text.
                if (txtMain.IsKeyboardFocused && txtMain.IsVisible)
                {

                    txtMain.SelectionStart = txtMain.Text.Length;
                }
                return;
            }
            Jalsavan.Sdk.AppService.ConsoleEvent.InvokeOnTextChangedLostFocus();
            // Clearing the box closes the popup without querying.
            if (string.IsNullOrEmpty(txtMain.Text))
            {
                layout_popup.IsOpen = false;
                return;
            }
            await RequestCodes(txtMain.Text);
            this.searchResult.MaxHeight = 200;
            if (searchResult.MainListBox.Items.Count > 0)
            {
                layout_popup.IsOpen = true;
            }
        }

        private void SearchResult_CodeSelected(Jalsavan.Sdk.Code_F code)
        {
            if (code.IsTAS())
            {
                Flight.Sdk.CbasCenter.SendCbas(137, Flight.Sdk.FKeyInput.Mouse, Flight.Sdk.FMouseInput.LeftDown, "选择TAS合约", "合约搜索框");
            }
            // The active product class follows the chosen contract, tagged as coming from contract
            // search, before the code is committed.
            TradeViewContext.Current.UpdateActiveProductClass(code.ProductClass, ProductClassChangeSource.ContractSearch);
            SetText(code);
        }

        /// <summary>
        /// Mirrors main-code changes made elsewhere, filtered by box type: a StockOption box takes
        /// only stock options, a Stock box only stock-option subjects, and an Option box rejects
        /// both. The text is rewritten only when it differs and EqualType is not None; ProductClass
        /// then follows the new code.
        /// </summary>
        private void Current_MainCodeChanged(MainCodeChangedArg mainCodeArgs)
        {
            Jalsavan.Sdk.Code_F code_F = new Jalsavan.Sdk.Code_F(mainCodeArgs.Symbol);
            if (FlightControllType == FlightControllType.StockOption && !code_F.IsStockOption())
                return;
            if (FlightControllType == FlightControllType.Stock && !code_F.IsStockOptionSubject())
                return;
            if (FlightControllType == FlightControllType.Option && (code_F.IsStockOptionSubject() || code_F.IsStockOption()))
                return;
            if (this.txtMain.Text != code_F.ToString() && EqualType != MainCodeEqualType.None)
            {
                this.SetText(code_F);
                this.ProductClass = code_F.ProductClass;
            }
        }


        /// <summary>
        /// Writes the code's string form without starting a search, then raises CodeChanged. The
        /// flag is cleared before the event, so a handler that changes the text does start a
        /// search.
        /// </summary>
        public void SetText(Jalsavan.Sdk.Code_F code)
        {
            _isChangingBySelf = true;
            txtMain.Text = code.ToString();

            _isChangingBySelf = false;
            CodeChanged?.Invoke(code);
        }

        /// <summary>
        /// Unlike SetText, writing this property goes through TxtMain_TextChanged and so starts a
        /// search when the control is visible.
        /// </summary>
        public string Text
        {
            get { return txtMain.Text; }
            set { txtMain.Text = value; }
        }

        /// <summary>
        /// Builds the match list for text from QuerySupport.ContractInfosFromQuotes. The stock
        /// types filter by their own product class. Other types use the merged-mode search strategy
        /// or the futures product class. A ProductClass of 0 falls back to the user manager's
        /// class. A null or empty source returns early and leaves the current results untouched.
        /// </summary>
        public async Task RequestCodes(string text)
        {
            List<ContractInfo> codeModels;
            ProductClass productClass;
            if (FlightControllType == FlightControllType.StockOption || FlightControllType == FlightControllType.Stock)
            {
                codeModels = QuerySupport.ContractInfosFromQuotes;
                productClass =  ProductClass== 0 ? StockOptionUserManager.Current.ProductClass : ProductClass;
                codeModels = codeModels?.FindAll(x => x.ProductClass == productClass);
            }
            else
            {
                codeModels = QuerySupport.ContractInfosFromQuotes;
                if (TradeViewContext.Current.IsMergedMode)
                {
                    codeModels = TradeViewContext.Current.SearchStrategy.Filter(codeModels);
                }
                else
                {
                    productClass = ProductClass== 0 ? UserManager.Current.ProductClass : ProductClass;
                    codeModels = codeModels?.FindAll(x => x.ProductClass == productClass);
                }
            }
            if (codeModels == null || codeModels.Count == 0)
            {
                return;
            }
            if (!TradeViewContext.Current.IsMergedMode)
            {
                productClass =  ProductClass== 0 ? UserManager.Current.ProductClass : ProductClass;
            }
            List<string> resultList = new List<string>();
            // Symbols are compared lower-cased and so ignore case, while contract names are
            // matched as typed; for example, the text "if" matches symbol "IF2406" by prefix.
            var textLower = text.ToLower();
            foreach (var code in codeModels)
            {
                // Checked before each add, so at most 100 entries are collected and later
                // contracts are not examined.
                if (resultList.Count >= 100)
                {
                    break;
                }
                if ((this.IsAllMatch && (code.Symbol.ToLower().Contains(textLower) || code.ContractName.Contains(text))) || (!this.IsAllMatch && (code.Symbol.ToLower().StartsWith(textLower) || code.ContractName.StartsWith(text))))
                {
                    AddResultCodeMerged(resultList, code);
                }
                else if (text.Length > 1 && code.Exchange == Exchange_F.CFFEX && code.DisplayCode.ToLower().Contains(textLower))
                {
                    // Fallback for CFFEX contracts: with two or more typed characters, a display
                    // code containing the text is listed even when neither symbol nor name
                    // matched.
                    resultList.Add(code.DisplayCode);
                }
            }
            // Sorting happens after the 100-entry cap, so which contracts make the list depends on
            // source order, while display order is alphabetical.
            resultList.Sort();
            this.searchResult.SetResult(resultList, text);

            if (this.searchResult.MainListBox.SelectedItem == null)
            {
                return;
            }
            // The selected item's Tag is compared with the typed text ignoring case; an exact
            // match is committed through SetText, which rewrites the text from the parsed code and
            // raises CodeChanged.
            string code_New = ((this.searchResult.MainListBox.SelectedItem as ListBoxItem).Tag).ToString();

            if (this.txtMain.Text.ToUpper().Equals(code_New.ToUpper()))
            {
                Jalsavan.Sdk.Code_F new_code = new Jalsavan.Sdk.Code_F(code_New);
                this.SetText(new_code);
            }
        }

        /// <summary>
        /// CFFEX option contracts are listed by DisplayCode and all others by Symbol, so the list
        /// strings take a different form by exchange and class.
        /// </summary>
        private static void AddResultCodeMerged(List<string> resultList, ContractInfo contract)
        {
            if (contract.Exchange == Exchange_F.CFFEX && contract.ProductClass == ProductClass.Options)
            {
                resultList.Add(contract.DisplayCode);
            }
            else
            {
                resultList.Add(contract.Symbol);
            }
        }

        
        /// <summary>
        /// Queries the code database by key and skips empty trade codes and any containing one of
        /// four repeated-digit runs. It keeps the DisplayCode of each remaining code whose parsed
        /// Code_F is not IsBad.
        /// </summary>
        private async Task<List<string>> SelectFromStockNameTableMerged(string key)
        {
            List<string> list = new List<string>();
            var codeModels = await AppService.GetService<ICodeDBAccessorService>().GetCodeModelByKeyAsync(key);
            foreach (var codeModel in codeModels)
            {
                var original = Jalsavan.Sdk.Code_F.BadValue;
                string text = codeModel.TradeCode;
                if (string.IsNullOrEmpty(text) || text.Contains("9999") || text.Contains("8888") || text.Contains("7777") || text.Contains("6666"))
                {
                    continue;
                }
                original = new Jalsavan.Sdk.Code_F(text);
                if (!original.IsBad)
                {
                    var ss = original.DisplayCode;
                    list.Add(ss);
                }
            }
            return list;
        }
        /// <summary>
        /// 融入父界面
        /// </summary>
        public void IntegrateInto()
        {
            //改变TextBox边框样式
            this.txtMain.BorderThickness = new Thickness(0);
            //改变按钮边框样式
            this.lblLockImage.BorderThickness = new Thickness(1, 0, 0, 0);
            // Only a left border is drawn, separating the lock button from the text area.
            this.lblLockImage.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
            //改变TextBox背景
            this.txtMain.SetBackgroundKey(BrushKeys.Transparent);
            //改变按钮背景
            this.lblLockImage.SetBackgroundKey(BrushKeys.Transparent);
        }

        #region 锁定相关
        /// <summary>
        /// 发送锁定状态
        /// </summary>
        public void SendLock()
        {
            // Sends the opposite of the current state: an enabled box means unlocked, so a click
            // locks it and a disabled box unlocks it. The flag is stored in the manager for this
            // box type and then broadcast, and both stock types share one broadcast event.
            var isLock = this.txtMain.IsEnabled;
            if (FlightControllType == FlightControllType.Option)
            {
                UserManager.Current.IsMainCodeLocked = isLock;
                AppService.GetService<IConsoleEventService>().InvokeOnLockCodeEvent(isLock);
            }
            else if (FlightControllType == FlightControllType.StockOption)
            {
                StockOptionUserManager.Current.IsStockOptionMainCodeLocked = isLock;
                AppService.GetService<IConsoleEventService>().InvokeStockOptionOnLockCodeEvent(isLock);
            }
            else if (FlightControllType == FlightControllType.Stock)
            {
                StockOptionUserManager.Current.IsStockMainCodeLocked = isLock;
                AppService.GetService<IConsoleEventService>().InvokeStockOptionOnLockCodeEvent(isLock);
            }
        }

        /// <summary>
        /// Uses the passed flag only for the Option type; the stock types replace it with their own
        /// stored flag, so one shared event leaves each box in its own state.
        /// </summary>
        private void Instance_OnStockOptionOnLockCodeEvent(bool isLock)
        {
            if (FlightControllType == FlightControllType.StockOption)
            {
                isLock = StockOptionUserManager.Current.IsStockOptionMainCodeLocked;
            }
            else if (FlightControllType == FlightControllType.Stock)
            {
                isLock = StockOptionUserManager.Current.IsStockMainCodeLocked;
            }
            // Locking disables typing and swaps the icon before refreshing the tooltip.
            this.txtMain.IsEnabled = !isLock;
            this.lblLockImage.Content = isLock ? iconLock : iconUnlock;
            this.UpdateToolTipWhenHotKeyChange();
        }

        /// <summary>
        /// 改变锁定状态
        /// </summary>
        /// <param name="isLock">是否锁定</param>
        public void ChangeLockState(bool isLock)
        {
            // Applies the passed flag as is, with no per-type lookup.
            this.txtMain.IsEnabled = !isLock;
            this.lblLockImage.Content = isLock ? iconLock : iconUnlock;
            this.UpdateToolTipWhenHotKeyChange();
        }

        /// <summary>
        /// 热键改变时重设text
        /// </summary>
        /// <param name="hotkeyEnum"></param>
        private void UpdateHotKeytoText(HotkeyEnum hotkeyEnum)
        {
            if (hotkeyEnum == HotkeyEnum.MainContractLock)
            {
                UpdateToolTipWhenHotKeyChange();
            }
        }

        /// <summary>
        /// 热键改变时更新tooltip
        /// </summary>
        private void UpdateToolTipWhenHotKeyChange()
        {
            // Looks up the enabled global binding for the lock hotkey. No entry gives null, which
            // interpolates as empty text, and the value 无 is also cleared, so no shortcut is
            // shown.
            var Shortcut = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable).SingleOrDefault(w => w.GlobalHotkeyEnum == HotkeyEnum.MainContractLock)?.GlobalHotKeyValue;

            Shortcut = Shortcut == "无" ? string.Empty : Shortcut;

            // Only the tooltip of the icon matching the futures lock flag is updated.
            if (Flight.Sdk.UserManager.Current.IsMainCodeLocked)
            {
                this.iconLock.ToolTip = $"解锁{Shortcut}";
            }
            else
            {
                this.iconUnlock.ToolTip = $"锁定{Shortcut}";
            }
        }

        #endregion
        #region 实现Idisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the console-event handlers so the shared service stops calling this control; the
        /// disposing argument is not consulted.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            AppService.GetService<IConsoleEventService>().ChangeHotKeyExplain -= UpdateHotKeytoText;
            AppService.GetService<IConsoleEventService>().MainCodeChanged -= Current_MainCodeChanged;
            AppService.GetService<IConsoleEventService>().OnLockCodeEvent -= ChangeLockState;
            AppService.GetService<IConsoleEventService>().OnStockOptionLockCodeEvent -= Instance_OnStockOptionOnLockCodeEvent;
        }
        #endregion

        private void LockImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SendLock();
        }

        /// <summary>
        /// The border uses L2 while hovered or focused and L1 otherwise. Each event sets it on its
        /// own, so the mouse leaving resets it to L1 even while the box is focused.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            this.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L2);
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
        }

        private void Border_GotFocus(object sender, RoutedEventArgs e)
        {
            this.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L2);
        }

        private void Border_LostFocus(object sender, RoutedEventArgs e)
        {
            this.SetResourceReference(Control.BorderBrushProperty, BrushKeys.L1);
        }
    }
}
