/*
 * Builds a horizontal strip of link-style text entries that open order windows for one broker
 * account: conditional order, line-drawing order, stop-loss open and covered order. RefreshEntry
 * rebuilds the strip each time the control becomes visible. It picks entries by whether the
 * account supports conditional orders, by the product type and by whether it is a stock option
 * account. Tooltips show the hotkey bound to each entry and are rebuilt when the console raises a
 * hotkey change. CurrentCode is set from outside and supplies the instrument passed to the windows
 * and the product class sent with click reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flight.API;
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Util;
using Jalsavan.Sdk;
using Flight.Sdk.Business;
using Privotec.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// A Border whose only child is bottomPanel. The text blocks are built once and then only added
    /// to or removed from the panel, so their handlers and tooltips survive every refresh.
    /// </summary>
    public class ConditionEntryControl : Border, IDisposable
    {
        private TextBlock txtQuick;
        private TextBlock txtCondition;
        private TextBlock txtConditionLine;
        private TextBlock txtStopOpen;
        private TextBlock txtCovered;

        public BrokerAccount Account { get; set; }

        private StackPanel bottomPanel = new StackPanel() { Orientation = Orientation.Horizontal };

        /// <summary>
        /// Starts as BadValue. The click handlers check IsBad and pass an empty instrument id in
        /// that case.
        /// </summary>
        public Code_F CurrentCode = Code_F.BadValue;

        public ConditionEntryControl(Flight.Base.BrokerAccount account)
        {
            Account = account;

            // Set as a resource reference on the Border, so the child text blocks inherit the
            // theme's small font size and follow theme changes.
            this.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Small);
            // Must run before Child is set and before any refresh, because RefreshEntry adds these
            // text blocks to the panel.
            InitMain();
            Child = bottomPanel;

            IsVisibleChanged += OnVisibleChanged;
            // The console event holds a reference to this control until Dispose removes the
            // handler.
            AppService.ConsoleEvent.ChangeHotKeyExplain += UpdateToolTipWhenChange;
        }

        private void InitMain()
        {
            txtQuick = new TextBlock() { Text = "快捷下单：", Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center };
            txtCondition = new TextBlock() { Text = "条件单", VerticalAlignment = VerticalAlignment.Center };
            txtCondition.SetForegroundKey(BrushKeys.Blue6);
            txtCondition.Style = Application.Current.Resources["LinkTextBlock"] as Style;
            txtCondition.MouseLeftButtonDown += TxtCondition_MouseLeftButtonDown;

            txtConditionLine = new TextBlock() { Text = "画线下单", Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            txtConditionLine.SetForegroundKey(BrushKeys.Blue6);
            txtConditionLine.Style = Application.Current.Resources["LinkTextBlock"] as Style;
            txtConditionLine.MouseLeftButtonDown += TxtConditionLine_MouseLeftButtonDown;

            txtStopOpen = new TextBlock() { Text = "止损开仓", Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            txtStopOpen.SetForegroundKey(BrushKeys.Blue6);
            txtStopOpen.Style = Application.Current.Resources["LinkTextBlock"] as Style;
            txtStopOpen.MouseLeftButtonDown += TxtStopOpen_MouseLeftButtonDown;

            txtCovered = new TextBlock(){Text = "备兑下单", Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center};
            txtCovered.SetForegroundKey(BrushKeys.Blue6);
            txtCovered.Style = Application.Current.Resources["LinkTextBlock"] as Style;
            txtCovered.MouseLeftButtonDown += TxtCovered_MouseLeftButtonDown;
            
            // Fills the first tooltips from the current hotkey settings; later changes arrive
            // through UpdateToolTipWhenChange.
            UpdateToolTip();
        }

        private void TxtCovered_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var instrumentId = CurrentCode.IsBad ? "" : CurrentCode.InstrumentId;
            // For a code that is not a stock option, a warning tip asks the user to pick a stock
            // option contract and no window opens.
            if (!CurrentCode.IsStockOption())
            {
                MessageTipWindowShow.GlobalTipShow("请选择股票期权合约品种！", "GeometryGroup.Warning");
                return;
            }

            // The window is owned by the stock option trade main window and kept in its child
            // window list until Closed removes it. ShowDialog blocks until then.
            var window = new CoverOrderWindow(Account, instrumentId);
            window.Owner = AppManager.GetInstance().StockOptionTradeMainWindow;
            AppManager.GetInstance().StockOptionChildrenWindows.Add(window);
            window.Closed += CoverOrderWindow_Closed;
            window.ShowDialog();
        }

        private void CoverOrderWindow_Closed(object sender, EventArgs e)
        {
            Window win = sender as Window;
            // Removes the window only if it is still listed.
            if (AppManager.GetInstance().StockOptionChildrenWindows.Contains(win))
            {
                AppManager.GetInstance().StockOptionChildrenWindows.Remove(sender as Window);
            }
        }

        private void UpdateToolTipWhenChange(HotkeyEnum hotkeyEnum)
        {
            // Only the three hotkeys shown on the entries trigger a rebuild; the covered-order
            // entry has no hotkey tooltip.
            if (hotkeyEnum == HotkeyEnum.EnableConditionWindowHotkey ||
                hotkeyEnum == HotkeyEnum.EnableConditionLineHotkey ||
                hotkeyEnum == HotkeyEnum.EnableStopLossHotkey)
            {
                UpdateToolTip();
            }
        }

        void UpdateToolTip()
        {
            // Finds the single globally enabled hotkey of each kind. SingleOrDefault throws if
            // more than one enabled entry matches and yields null if none matches. A null then
            // concatenates to the bare label, and "无" is mapped to empty for the same result. For
            // example, a value of F5 gives the tooltip 条件单F5.
            var condition = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)
                .SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.EnableConditionWindowHotkey)?.GlobalHotKeyValue;
            condition = condition == "无" ? string.Empty : condition;
            txtCondition.ToolTip = "条件单" + condition;

            var conditionLine = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)
                .SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.EnableConditionLineHotkey)?.GlobalHotKeyValue;
            conditionLine = conditionLine == "无" ? string.Empty : conditionLine;
            txtConditionLine.ToolTip = "画线下单" + conditionLine;

            var stopLoss = HotKeyManager.HotKeyGlobalValueList.Where(a => a.GlobalEnable)
                .SingleOrDefault(a => a.GlobalHotkeyEnum == HotkeyEnum.EnableStopLossHotkey)?.GlobalHotKeyValue;
            stopLoss = stopLoss == "无" ? string.Empty : stopLoss;
            txtStopOpen.ToolTip = "止损开仓" + stopLoss;
        }

        public void RefreshEntry()
        {
            // Clearing first means repeated calls never duplicate entries.
            this.bottomPanel.Children.RemoveRange(0, bottomPanel.Children.Count);
            if (AppService.GetService<IConditionSwitchService>().SupportCondiOrder(Account))
            {
                bottomPanel.Children.Add(txtQuick);
                bottomPanel.Children.Add(txtCondition);
                //三键下单画线下单不支持飞鹤API模式
                if (ApiController.Instance.ProductType == ProductType.Normal)
                {
                    bottomPanel.Children.Add(txtConditionLine);
                }
                bottomPanel.Children.Add(txtStopOpen);
            }
            // For an account that supports conditional orders, is stock option and runs as Normal,
            // the strip reads quick, condition, line, stop, covered. txtQuick is added here only
            // if the first branch did not add it, because adding the same element to the panel
            // twice would throw.
            if (CompanyCollection.IsStockOptionAccount(Account))
            {
                if (!bottomPanel.Children.Contains(txtQuick))
                {
                    bottomPanel.Children.Add(txtQuick);
                }
                bottomPanel.Children.Add(txtCovered);
            }
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refreshes only when the control becomes visible, so account capability changes
            // appear the next time the strip is shown.
            if ((bool)e.NewValue)
            {
                this.RefreshEntry();
            }
        }

        private void TxtConditionLine_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Works as a toggle: it opens a line-drawing window for the user's
            // PrivotecCurrentCode, not CurrentCode, if none is open, and otherwise closes the open
            // one. The click is reported in both cases.
            var window = AppManager.GetInstance().GetOpenedWin<ConditionLineSetWindow>();
            if (window == null)
            {
                window = new ConditionLineSetWindow(UserManager.Current.PrivotecCurrentCode, Account);
                window.Show();
            }
            else
            {
                window.Close();
            }

            CbasCenter.SendCbas(25060, FKeyInput.KBShow, FMouseInput.Default,
                new string[] { CurrentCode.ProductClass.GetEnumDescription(), "三键下单", "画线下单" });
        }

        private void TxtCondition_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var instrumentId = CurrentCode.IsBad ? "" : CurrentCode.InstrumentId;
            // The conditional-order window is shown through a service, with an empty instrument id
            // when CurrentCode is bad.
            AppService.GetService<Privotec.Interface.Rpc.IConditionInteractHelperService>().ShowConditionWindow(instrumentId, Account);

            CbasCenter.SendCbas(25061, FKeyInput.KBShow, FMouseInput.Default,
                new string[] { CurrentCode.ProductClass.GetEnumDescription(), "三键下单", "条件单" });
        }

        private void TxtStopOpen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the stop-loss window for the account only; CurrentCode is used just for the
            // report.
            StopLossOpenWindow.ShowStopLossOpenWindow(Account);
            CbasCenter.SendCbas(25062, FKeyInput.KBShow, FMouseInput.Default,
                new string[] { CurrentCode.ProductClass.GetEnumDescription(), "三键下单", "止损开仓" });
        }

        public void ClearData()
        {
            // Empties the strip without touching handlers; the next time the control becomes
            // visible, RefreshEntry fills it again.
            this.bottomPanel.Children.RemoveRange(0, bottomPanel.Children.Count);
        }

        public void Dispose()
        {
            // Detaches the stop-open click handler and the console hotkey subscription.
            txtStopOpen.MouseLeftButtonDown -= TxtStopOpen_MouseLeftButtonDown;
            AppService.ConsoleEvent.ChangeHotKeyExplain -= UpdateToolTipWhenChange;
        }
    }
}
