/*
 * Builds a two-column trade screen and reports trade events to the user. The left column holds the
 * order board at a fixed width, and the right column holds the query panel, whose width is
 * recalculated on every resize. The constructor subscribes to events from the trade caller and
 * trade data-center services. Each handler drops events from accounts other than the main broker
 * account, or, for data-center events, other than the stock account linked to it. The remaining
 * events become message tips, API messages or error log entries. Dispose removes those
 * subscriptions, because the services would otherwise keep calling this widget after it is gone.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Quote;
using Privotec.CompositeControl;
using Flight.Product.Controls;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Privotec.Util.PinYin;
using System;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Flight.Product;

internal class StockOptionTradeWidget : Widget, IDisposable
{
    /// <summary>
    /// Fixed width of the left column. ResizeLayout subtracts it from the total width to get the
    /// query panel's width.
    /// </summary>
    public int TradePanelWidth = StockQueryPanelHelper.TradePanelWidth + 14;
    public int PositionPanelWidth = StockQueryPanelHelper.DefaultQueryPanelWidth;
    StockOptionQueryOperationWidget query;
    StockOptionTraderOperationBoardWidget operationBoard;
    Grid mainGrid;

    public StockOptionTradeWidget()
    {
        query = new StockOptionQueryOperationWidget
        {
            HorizontalAlignment = HorizontalAlignment.Left
        };
        operationBoard = new StockOptionTraderOperationBoardWidget
        {
            VerticalAlignment = VerticalAlignment.Stretch
        };

        mainGrid = new Grid
        {
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Left
        };

        // Both panels draw a top edge. The board also draws its left and right edges, so the query
        // panel leaves its left edge at zero and the line between the columns is drawn only once.
        operationBoard.BorderThickness = new Thickness(1, 1, 1, 0);
        query.BorderThickness = new Thickness(0, 1, 0, 0);
        operationBoard.SetBorderBrushKey(BrushKeys.L2);
        query.SetBorderBrushKey(BrushKeys.L2);
        // Column 0 is pinned to TradePanelWidth. Column 1 is Auto, so it follows the query panel's
        // Width, which ResizeWidth sets explicitly.
        mainGrid.AddColumns(new GridLength(TradePanelWidth), GridLength.Auto);
        mainGrid.Children.Add(operationBoard);
        Grid.SetColumn(operationBoard, 0);
        mainGrid.Children.Add(query);
        Grid.SetColumn(query, 1);

        this.Content = mainGrid;
        SizeChanged += TradeWidget_SizeChanged;

        // Every subscription here has a matching removal in Dispose. The handlers filter by
        // account, so events for other accounts are ignored.
        AppService.GetService<ITradeCallerService>().OnOrderChanged += TradeAdapter_OnOrderChanged;
        AppService.GetService<ITradeCallerService>().OnTransactionChanged += TradeAdapter_OnTradeChanged;
        AppService.GetService<ITradeCallerService>().OnConnected += TradeAdapter_OnConnected;
        AppService.GetService<ITradeCallerService>().OnDisConnected += TradeAdapter_OnDisConnected;
        AppService.GetService<ITradeCallerService>().CoverLockOrderChanged += TradeAdapter_CoverLockInfoChanged;
        AppService.GetService<ITradeDataCenterService>().OrderDataChanged += OrderDataCenter_OrderDataChanged;
        AppService.GetService<ITradeDataCenterService>().TransactionDataChanged += TradeCenter_TransactionDataChanged;
    }

    /// <summary>
    /// Data-center events are matched against the stock account linked to the main account. The
    /// caller-service events below are matched against the main account itself. Both paths end in
    /// the same tip handlers.
    /// </summary>
    private void TradeCenter_TransactionDataChanged(BrokerAccount brokerAccount, TransactionInfo transactionInfo)
    {
        if (AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()) == brokerAccount)
        {
            TradeChangeHandle(brokerAccount, transactionInfo);
        }
    }

    private void OrderDataCenter_OrderDataChanged(BrokerAccount brokerAccount, OrderInfo orderinfo)
    {
        if (AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()) == brokerAccount)
        {
            OrderChangeHandle(brokerAccount, orderinfo);
        }
    }
    #region 布局
    private void TradeWidget_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        ResizeLayout();
    }

    /// <summary>
    /// A totalWidth of 0 means "use ActualWidth". For example, with a total of 1000 and a
    /// TradePanelWidth of 400, the query panel gets 600.
    /// </summary>
    internal void ResizeLayout(double totalWidth = 0)
    {
        totalWidth = totalWidth == 0 ? this.ActualWidth : totalWidth;
        ResizeWidth(totalWidth - TradePanelWidth);
    }

    internal void ResizeWidth(double width)
    {
        // A non-positive result is ignored, so the query panel keeps its previous width. This
        // happens, for example, before layout, when ActualWidth is still 0, or when the widget is
        // narrower than the left column.
        if (width <= 0)
        {
            return;
        }
        query.Width = width;
    }
    #endregion

    #region 交易连接

    private void TradeAdapter_OnDisConnected(BrokerAccount account, string addr)
    {
        if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
        {
            return;
        }
        // Connection loss is first forwarded to API clients with the address, then logged with a
        // readable broker label.
        ApiController.Instance.SendAsync(MsgType.TradeDisconnected, addr);
        var com = CompanyCollection.Companies.Find(x => x.CompanyID == account.CompanyID);
        var counter = com == null ? null : com.CounterList.Find(x => x.CounterID == account.CounterID);
        // If the company or counter is not found, its part is empty, so the label can be as little
        // as "-".
        var txt = com?.CompanyName + "-" + counter?.CounterName;
        APMLogger.AddErrorLog("TradeDisconnect", PinYinClass.GetAllSpell(txt), "", txt);
    }


    private void TradeAdapter_OnConnected(BrokerAccount account, string addr)
    {
        if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
        {
            return;
        }
        ApiController.Instance.SendAsync(MsgType.TradeConnected, addr);
    }

    #endregion


    #region 交易查询,委托通道
    private void TradeAdapter_OnOrderChanged(BrokerAccount account, OrderInfo order)
    {
        if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
        {
            return;
        }
        OrderChangeHandle(account, order);
    }
    private void TradeAdapter_CoverLockInfoChanged(BrokerAccount account, CoverLockInfo coverLockInfo)
    {
        if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
        {
            return;
        }

        // Submitting is an in-between state and shows no tip. Success gives a success tip, and
        // every other status is shown as a failure.
        if (coverLockInfo.LockStatus == LockStatus.Submitting)
        {
            return;
        }
        // If the symbol has no code model, the name slot in the message stays empty.
        Code_F code = new Code_F(coverLockInfo.Symbol);
        var msg = string.Format("{0} {1} {2} {3} {4}",
            coverLockInfo.LockType == LockType.CoverLock ? "备兑锁定" : "备兑解锁",
            code.CodeModel?.Name,
            coverLockInfo.Symbol,
            coverLockInfo.Volumn.ToString(),
            coverLockInfo.StatusMessage);
        if (coverLockInfo.LockStatus == LockStatus.Success)
        {
            MessageTip.SetSuccess((coverLockInfo.LockType == LockType.CoverLock ? "备兑锁定" : "备兑解锁") + "成功", msg, account);
        }
        else
        {
            MessageTip.SetError((coverLockInfo.LockType == LockType.CoverLock ? "备兑锁定" : "备兑解锁") + "失败", msg, account);
        }
    }


    private void TradeAdapter_OnTradeChanged(BrokerAccount account, TransactionInfo trade)
    {
        if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
        {
            return;
        }
        TradeChangeHandle(account, trade);
    }

    /// <summary>
    /// Intermediate statuses return without a tip. Rejected gives an error tip with the broker
    /// note, and CancelFailed gives a tip with the note. AllCancelled is shown on the UI thread,
    /// unless smart trading is open. Any status not matched here is reported as a placed order.
    /// </summary>
    void OrderChangeHandle(BrokerAccount account, OrderInfo data)
    {
        if (data == null)
            return;
        if (data.Status == OrderStatus.None || data.Status == OrderStatus.Inserted || data.Status == OrderStatus.Inserted)
        {
            return;
        }
        if (data.Status == OrderStatus.PartialDealed || data.Status == OrderStatus.Submit || data.Status == OrderStatus.New)
        {
            return;
        }
        if (data.Status == OrderStatus.Rejected)
        {
            MessageTip.SetError("委托失败", data.Note, account);
            return;
        }
        if (data.Status == OrderStatus.CancelFailed)
        {
            MessageTip.SetSuccess("撤单失败", data.Note, account);
            return;
        }
        if (data.Status == OrderStatus.AllCancelled)
        {
            // Only the cancel tip is sent through the dispatcher and checks IsOpenSmartTrade; the
            // other tips are raised on the calling thread. The price is rounded to 3 decimals, so
            // 0.12345 shows as 0.123.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (SmartTradeManager.GetInstance().IsOpenSmartTrade)
                    return;
                MessageTip.SetSuccess("撤单成功",
                    $"{data.Symbol},{data.OrderSide.GetEnumDescription()}{data.Offset.GetEnumDescription()},{Math.Round(data.Price, 3)},{data.Quantity}" +
                    "手,撤单成功",
                        account);
            });
            return;
        }
        MessageTip.SetSuccess("委托成功",
            $"{data.Symbol},{data.OrderSide.GetEnumDescription()}{data.Offset.GetEnumDescription()},{Math.Round(data.Price, 3)},{data.Quantity}" +
            "手,委托成功",
            account);
    }

    /// <summary>
    /// Fill tips always go through the UI dispatcher. The smart-trade check and the null check run
    /// inside the callback, at the time it executes rather than when the event arrives.
    /// </summary>
    void TradeChangeHandle(BrokerAccount account, TransactionInfo data)
    {
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            if (SmartTradeManager.GetInstance().IsOpenSmartTrade)
                return;
            if (data == null)
                return;

            MessageTip.SetSuccess("交易成功",
                    $"{data.Symbol},{data.OrderSide.GetEnumDescription()}{data.Offset.GetEnumDescription()},{Math.Round(data.Price, 3)},{data.Volume}" +
                    "手,交易成功",
                    account);
        });
    }
    #endregion

    /// <summary>
    /// Removes the seven handlers added in the constructor. SizeChanged is not removed, because it
    /// belongs to this widget itself.
    /// </summary>
    public void Dispose()
    {
        AppService.GetService<ITradeCallerService>().OnOrderChanged -= TradeAdapter_OnOrderChanged;
        AppService.GetService<ITradeCallerService>().OnTransactionChanged -= TradeAdapter_OnTradeChanged;
        AppService.GetService<ITradeCallerService>().OnConnected -= TradeAdapter_OnConnected;
        AppService.GetService<ITradeCallerService>().OnDisConnected -= TradeAdapter_OnDisConnected;
        AppService.GetService<ITradeCallerService>().CoverLockOrderChanged -= TradeAdapter_CoverLockInfoChanged;

        AppService.GetService<ITradeDataCenterService>().OrderDataChanged -= OrderDataCenter_OrderDataChanged;
        AppService.GetService<ITradeDataCenterService>().TransactionDataChanged -= TradeCenter_TransactionDataChanged;
    }
}
