/*
 * Builds a page of a date picker, a query button and a read-only monospaced text box. Loading the
 * page and clicking the button both ask the trade caller service for the stored account's
 * settlement info on the picked day. The box then shows the returned text, or the error message,
 * and each query replaces its whole text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Flight.Base;
using Flight.Product.Controls;
using Jalsavan.Sdk;
using Privotec.Interface;
using Privotec.UI.Controls;

namespace Flight.Product
{
    /// <summary>
    /// The settlement-statement page of the settlement and password window: the counter's
    /// statement of the account for a trading day (the previous day at first), as the counter
    /// writes it, or the counter's message when it has none.
    /// </summary>
    public class HisSettlementWidget : Widget
    {
        private readonly BrokerAccount _account;
        /// <summary>
        /// Yesterday by the calendar, not the previous trading day, is the preselected date.
        /// </summary>
        private readonly DatePicker _date = new DatePicker { Width = 130, SelectedDate = DateTime.Today.AddDays(-1) };
        private readonly TextBox _statement = new TextBox
        {
            IsReadOnly = true,
            FontFamily = new FontFamily("Courier New"),
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            TextWrapping = TextWrapping.NoWrap,
        };

        public HisSettlementWidget(BrokerAccount account)
        {
            _account = account;
            var query = new Button { Content = "查询", Width = 70, Margin = new Thickness(8, 0, 0, 0) };
            // A cleared picker falls back to today, and each click's result overwrites the box, so
            // overlapping queries end with whichever finishes last.
            query.Click += async (s, e) => _statement.Text = await QueryStatement(_date.SelectedDate ?? DateTime.Today);
            var bar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(10) };
            bar.Children.Add(new Label { Content = "交易日" });
            bar.Children.Add(_date);
            bar.Children.Add(query);
            var panel = new DockPanel();
            panel.AddChildFLight(bar, Dock.Top);
            panel.AddChildFLight(_statement);
            Content = panel;
            Loaded += async (s, e) => _statement.Text = await QueryStatement(_date.SelectedDate ?? DateTime.Today);
        }

        private async System.Threading.Tasks.Task<string> QueryStatement(DateTime day)
        {
            // The day is sent as an eight-digit yyyyMMdd integer, that is year times 10000 plus
            // month times 100 plus day.
            var result = await AppService.GetService<ITradeCallerService>().GetSettlementInfo(new GetSettlementInfoArg
            {
                TradingDay = int.Parse(day.ToString("yyyyMMdd")),
                BrokerAccount = _account,
            });
            // On error the counter's message takes the statement's place, so the box shows one or
            // the other, never both.
            return result.IsError ? result.ErrorMsg : result.Data;
        }
    }
}
