/*
 * Lists the positions of the assigned broker account in a four-column grid bound to position
 * fields, with a line below it giving their summed floating profit. Each account assignment, and
 * each StartDataFeed, clears the list and the total and then asks the trade caller service for the
 * positions again. A reply to an earlier request, or an error reply, is ignored and leaves the
 * view blank.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.Sdk.ModuleModel;
using Privotec.Util;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The position profit (WidgetKeys.PositionProfit): the positions of the account set on it,
    /// as the trade service answers them, with each one's floating profit and their sum. Shown
    /// again when the account changes or the widget is shown.
    /// </summary>
    public class PositionProfitWidget : Widget, ITradeAccountInterface
    {
        private readonly ListView _list = new ListView();
        private readonly TextBlock _total = new TextBlock { Margin = new Thickness(4) };
        private BrokerAccount _account;
        /// <summary>
        /// Number of the latest request; a reply is shown only while it still matches.
        /// </summary>
        private int _load;

        public PositionProfitWidget()
        {
            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = "合约", DisplayMemberBinding = new Binding(nameof(PositionInfo.Symbol)) });
            view.Columns.Add(new GridViewColumn { Header = "方向", DisplayMemberBinding = new Binding(nameof(PositionInfo.PosSide)) });
            view.Columns.Add(new GridViewColumn { Header = "持仓", DisplayMemberBinding = new Binding(nameof(PositionInfo.Position)) });
            view.Columns.Add(new GridViewColumn { Header = "浮动盈亏", DisplayMemberBinding = new Binding(nameof(PositionInfo.DropIncomeFloat)) });
            _list.View = view;
            var panel = new DockPanel();
            // Docking the total before adding the list lets the list, as the last child, fill the
            // rest.
            DockPanel.SetDock(_total, Dock.Bottom);
            panel.Children.Add(_total);
            panel.Children.Add(_list);
            Content = panel;
        }

        public BrokerAccount Account
        {
            get => _account;
            set
            {
                // The value is not compared, so assigning the same account reloads.
                _account = value;
                Load();
            }
        }

        public override void StartDataFeed()
        {
            Load();
        }

        private async void Load()
        {
            int load = ++_load;
            _list.ItemsSource = null;
            _total.Text = string.Empty;
            // Without an account the view stays blank and nothing is requested.
            if (_account == null)
            {
                return;
            }
            try
            {
                var result = await AppService.GetService<ITradeCallerService>().GetPositionInfo(new GetPositionInfoArg { BrokerAccount = _account });
                // If account A is set and then account B, A's reply carries load 1 while _load is
                // 2, so it is dropped.
                if (load != _load || result.IsError)
                {
                    return;
                }
                _list.ItemsSource = result.Data;
                // Two positions with 12.5 and -3.456 give 9.044, shown as 9.04.
                _total.Text = "浮动盈亏合计 " + result.Data.Sum(p => p.DropIncomeFloat).ToString("F2");
            }
            catch (Exception ex)
            {
                // A failed request is only logged; the view stays cleared.
                LogHelper.Trade.LogError("PositionProfitWidget load error:" + ex);
            }
        }
    }
}
