/*
 * Provides a stock search box: typing into an uppercase textbox sends a securities query, and the
 * reply fills a listbox in a popup below the box, with its first entry highlighted. A pick can be
 * made four ways: Enter in the textbox takes the first entry, Enter in the list takes the selected
 * entry, an entry can fire its click handler, or current_security can be set. All four end in
 * on_result_item_click. That method closes the popup, invalidates pending queries through the
 * shared query_seq counter, requests a realtime quote and writes the code and name back into the
 * textbox.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;
using Privotec.UI;

namespace Privotec.BusinessModule;

/// <summary>
/// 股票搜索输入框
/// </summary>
public class SecuritySearch : UserControl
{
    #region Property.
    /// <summary>
    /// 设置需要查询的字段
    /// </summary>
    public QuoteField[] list_fields = new[] { QuoteFields.security_name };

    private TopMostPopup pop_up = new(true) { Focusable = true, IsActiovePop = false, Topmost = false };
    ListBoxHotKeyControl option_listbox = new ListBoxHotKeyControl() { MaxHeight = 210, BorderThickness = new Thickness(1) };
    public TextBoxHotKeyControl main_textbox = new TextBoxHotKeyControl();

    private Label no_resule_label = new Label() { Content = "没有匹配到合适的股票" };

    /// <summary>
    /// 当前选中的股票
    /// </summary>
    private Security _current_security = Security.BadSecurity;
    private string security_name = string.Empty;
    /// <summary>
    /// Raised by every query and every pick; a query reply is used only while its own number is
    /// still the latest.
    /// </summary>
    private int query_seq = 0;
    #endregion

    #region Constructor
    public SecuritySearch()
    {
        // Must run before Content is set, because it replaces the field initialiser's textbox with
        // the one that gets the handlers and becomes the popup's placement target.
        InitIputMainTextBox();
        Content = main_textbox;
    }
    #endregion

    #region InitIputMainTextBox方法。初始化股票输入框。
    /// <summary>
    /// 初始化股票输入框。
    /// </summary>
    private void InitIputMainTextBox()
    {
        main_textbox = new TextBoxHotKeyControl()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        // Typed letters are upper-cased, so typing "pa" sends the query key "PA".
        main_textbox.CharacterCasing = CharacterCasing.Upper;
        main_textbox.TextWrapping = TextWrapping.Wrap;

        #region 定义输入框按键事件

        main_textbox.PreviewKeyDownAction += Main_textbox_PreviewKeyDownAction;

        main_textbox.TextChanged += on_text_change;
        main_textbox.LostFocus += on_lose_focus;
        main_textbox.GotFocus += on_got_focus;
        #endregion

        #region 定义弹出列表
        pop_up.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        // The popup closes by itself when focus or clicks go elsewhere.
        pop_up.StaysOpen = false;
        pop_up.Child = option_listbox;
        option_listbox.SetForegroundKey(BrushKeys.C2);

        pop_up.PlacementTarget = main_textbox;
        // Each time the popup opens, the first entry is painted as the visible default choice.
        pop_up.Opened += (sender, e) =>
        {
            if (option_listbox.Items.Count > 0)
            {
                var item = option_listbox.Items[0] as System.Windows.Controls.ListBoxItem;
                item.Background = System.Windows.Media.Brushes.Red;//Set first item selected
            }
        };

        option_listbox.SetBorderBrushKey(BrushKeys.L3);

        // Selecting index 0 once the list loads with entries lets Enter inside the list pick the
        // first entry without any arrow key.
        option_listbox.Loaded += (sender, e) =>
        {
            if (option_listbox.Items.Count > 0)
            {
                option_listbox.SelectedIndex = 0;
            }
        };
        #endregion

        option_listbox.KeyDownAction += Option_listbox_KeyDownAction;
    }

    /// <summary>
    /// Unwraps the selected ListBoxItem to its KeyboardElfItem and builds the Security from the
    /// entry's market and code.
    /// </summary>
    private void Option_listbox_KeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            var item = option_listbox.SelectedItem;
            if (item == null) return;

            var qr = item as ListBoxItem;
            var qr_i = qr?.Content as KeyboardElfItem;
            var code_item = qr_i.code_item;
            on_result_item_click(new Security(code_item.market_str, code_item.code));
        }
    }

    /// <summary>
    /// Acts only while the textbox has focus; keys pressed inside the list are handled by
    /// Option_listbox_KeyDownAction instead.
    /// </summary>
    private void Main_textbox_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
    {
        if (main_textbox.IsFocused == true)
        {
            if (e.Key == Key.Down)
            {
                if (option_listbox.Items.Count > 0)
                {
                    //保证Focused能正常执行
                    var item = option_listbox.Items[0] as System.Windows.Controls.ListBoxItem;
                    // Clears the first entry's highlight before focus moves into the list, where
                    // the real selection takes over.
                    item.Background = null;
                    //Force Focus.
                    option_listbox.Focus();

                    // A synthetic Down key is raised on the list so the same press that moved
                    // focus also moves the list's selection.
                    KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down);
                    keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                    option_listbox.RaiseEvent(keyArgs);
                }
            }
            else if (e.Key == Key.Enter)
            {
                // Enter from the textbox always takes the first entry, whatever the list's
                // selection is.
                if (option_listbox.IsVisible == true)
                {
                    if (option_listbox.Items.Count > 0)
                    {
                        try
                        {
                            var item = option_listbox.Items[0] as ListBoxItem;
                            if (item != null)
                            {
                                if (item.Content is KeyboardElfItem)
                                {
                                    var code_item = (item.Content as KeyboardElfItem)?.code_item;
                                    on_result_item_click(new Security(code_item.market_str, code_item.code));
                                    item.Focus();  // 找到股票后直接失去输入框焦点
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
                // Enter is marked handled even when the list is hidden, so it never reaches the
                // textbox itself.
                e.Handled = true;
            }
            else if (e.Key == Key.ImeProcessed)
            {
                // When an IME consumes a key, the real key arrives in ImeProcessedKey; letters,
                // digits, number-pad keys and editing keys keep focus in the textbox.
                if (e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z
                    || e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9
                    || e.ImeProcessedKey.IsNumPad()
                    || e.ImeProcessedKey == Key.Back
                    || e.ImeProcessedKey == Key.Enter
                    || e.ImeProcessedKey == Key.Delete)
                {
                    main_textbox.Focus();
                }
            }
            else if (e.Key >= Key.A && e.Key <= Key.Z
                || e.Key >= Key.D0 && e.Key <= Key.D9
                || e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9
                || e.Key == Key.Back || e.Key == Key.Enter || e.Key == Key.Delete)
            {
                main_textbox.Focus();
            }
            return;
        }
    }

    private void on_lose_focus(object obj, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Swaps the search and close glyphs through resource keys and clears the text; the empty text
    /// that results starts no query.
    /// </summary>
    private void on_got_focus(object obj, RoutedEventArgs e)
    {
        //用户开始进行输入股票
        main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
        main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;

        main_textbox.Text = "";
    }

    /// <summary>
    /// 设置默认输入框
    /// </summary>
    private void set_default_input_box()
    {
        // This placeholder is the exact string on_text_change ignores, so showing it never sends a
        // query; the two must stay equal.
        main_textbox.Text = "输入代码/名称/拼音";
        main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Visible;
        main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Collapsed;
    }

    private void on_double_click(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
    }

    private async void query_and_fill_options(string query_key)
    {
        // Each keystroke starts one request; only the latest one, if no stock was picked since,
        // fills the list.
        var seq = ++query_seq;
        // Example: typing "6", "60", "600" issues seq 1, 2 and 3; if reply 2 arrives after 3 was
        // sent, 2 != 3 and it is dropped.
        var reply = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(query_key));
        if (seq != query_seq) return;

        fill_options_from_code_list_items(reply, query_key);
    }

    /// <summary>
    /// 监听文本输入框改变执行案件
    /// </summary>
    private void on_text_change(object obj, TextChangedEventArgs e)
    {
        // Blank text and the placeholder are skipped.
        if (!string.IsNullOrWhiteSpace(main_textbox.Text) && main_textbox.Text != "输入代码/名称/拼音")
        {
            // Text set by code while the box is hidden or unfocused, such as the "code name"
            // written after a pick, starts no query.
            if (IsVisible == true && main_textbox.IsFocused == true)
            {
                var key = main_textbox.Text;
                query_and_fill_options(key);
            }
        }
    }

    private void on_text_input()
    {
    }
    #endregion

    public Security current_security
    {
        get => _current_security;
        set
        {
            // Assigning the value already held does nothing; any other value runs the full pick
            // flow, which stores it again.
            if (_current_security == value) return;
            _current_security = value;
            on_result_item_click(_current_security);
        }
    }

    private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
    {
        // Clearing comes first, so an empty reply leaves an empty list and returns without opening
        // the popup.
        option_listbox.Items.Clear();

        if (reply.data.Count == 0)
        {
            return;
        };
        int i = 0;
        foreach (var li in reply.data)
        {
            var listItem = new KeyboardElfItem { code_item = li };
            
            listItem.ClickHandler += on_result_item_click;
            var item = new System.Windows.Controls.ListBoxItem { Content = listItem };
            option_listbox.Items.Add(item);
            if (i == 0)
            {
                // Only the first entry gets the T3 highlight, marking what Enter in the textbox
                // will pick.
                item.SetBackgroundKey(BrushKeys.T3);
            }
            i++;
        }

        // Opens the popup only if it is closed.
        if (!pop_up.IsOpen)
        {
            pop_up.IsOpen = true;
        }
    }

    public async void on_result_item_click(Security value)
    {
        pop_up.IsOpen = false;
        // A query still awaiting its reply, say seq 3, now sees query_seq 4 and is discarded, so
        // the list does not reopen after a pick.
        query_seq++;
        _current_security = value;
        // A null or bad security is still stored, but no quote is requested and the textbox is
        // left as it is.
        if (Security.IsNullOrBad(_current_security)) return;
        //报价请求
        var data_response = await NewProtocol.DataCenter.RequestRealtimeV2(_current_security, list_fields);

        var realtime_reply_data = new RealtimeReplyData(data_response);

        data_response.Reset();
        if (realtime_reply_data.data.Count == 0) return;

        // The getter is read after the await, so if another pick came in meanwhile, the newer
        // security is looked up in this older reply and is usually absent.
        InitAddDialogData(realtime_reply_data, current_security);
    }

    /// <summary>
    /// 初始化出现的股票name
    /// </summary>
    private void InitAddDialogData(RealtimeReplyData replay, Security sec)
    {
        // Nothing changes unless the reply holds a record for this security.
        if (replay.data.ContainsKey(sec))
        {
            Dictionary<Field, object> record = replay.data[sec];
            // The record must contain security_name, which the default list_fields requests; the
            // dictionary indexer throws if it is missing.
            security_name = record[QuoteFields.security_name].ValueAsString();
            // For code 600000 and name N, the box shows "600000 N".
            main_textbox.Text = $"{sec.Code}" + " " + security_name;
            main_textbox.Tag = new WarnTag(sec, security_name);
        }
    }
}
