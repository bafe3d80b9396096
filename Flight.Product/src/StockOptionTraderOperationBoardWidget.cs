/*
 * Provides the three-key order panel and the switch between stock-option and stock trading. A
 * 24-pixel header row holds two radio buttons, and the row below holds the order board. The active
 * product class is kept in StockOptionUserManager.Current.ProductClass. SetProductClass is the one
 * place that updates the buttons and that property and raises the product-class-changed event.
 * Switches come from button clicks, which may first require a stock login and settlement
 * confirmation, from main-code changes, and from main-trader and login events. Dispose removes the
 * service subscriptions.
 */
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Flight.Product;

public class StockOptionTraderOperationBoardWidget : Widget, IDisposable
{
    private RadioButton btnStockOption;
    private RadioButton btnStock;
    public StockOptionTraderOperationBoard ThreeKeyBoard;
    private Grid MainGrid;
    private DockPanel headPanel;
    private TextBlock lblTitle;

    public StockOptionTraderOperationBoardWidget()
    {
        MainGrid = new Grid();

        headPanel = new DockPanel
        {
            LastChildFill = false,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        lblTitle = new TextBlock
        {
            Padding = new Thickness(7, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
            FontSize = 13.0,
            VerticalAlignment = VerticalAlignment.Center
        };

        // Starts in stock-option mode, matching the option button that GetRadioButtonBar checks
        // initially.
        StockOptionUserManager.Current.ProductClass = ProductClass.StockOption;

        this.SetForegroundKey(BrushKeys.DataUnchanged);
        this.Content = MainGrid;

        // A fixed 24-pixel row for the product switch, and a star row that gives the order board
        // all remaining height.
        MainGrid.AddRows(new GridLength(24, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));

        Border border = new Border
        {
            BorderThickness = new Thickness(0, 0, 0, 1)
        };
        border.SetBorderBrushKey(BrushKeys.L2);
        headPanel.SetBackgroundKey(BrushKeys.F1);
        lblTitle.Text = "三键下单";
        lblTitle.SetForegroundKey(BrushKeys.T1);
        headPanel.AddChildFLight(lblTitle, Dock.Left);
        border.Child = GetRadioButtonBar();
        MainGrid.AddChildFLight(border, 0, 0, 1, 1);
        Loaded += StockOptionTraderOperationBoardWidget_Loaded;
        // These three service subscriptions are removed in Dispose.
        AppService.GetService<IConsoleEventService>().MainCodeChanged += Instance_MainCodeChanged;
        AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged += StockOptionTradeCallerManager_StockOptionMainTraderChanged;
        AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionTraderChanged += StockOptionTradeCallerManager_StockOptionTraderChanged;
        ThreeKeyBoard = new StockOptionTraderOperationBoard();
        MainGrid.AddChildFLight(ThreeKeyBoard, 0, 1, 1, 1);
    }

    private void StockOptionTradeCallerManager_StockOptionTraderChanged(BrokerAccount brokerAccount, bool islogin)
    {
        // Only the main account's events and those of its linked stock account matter; other accounts are ignored.
        if (brokerAccount != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount() &&
            brokerAccount != AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()))
        {
            return;
        }

        // Only a logout matters here. When the linked stock account logs out, the panel falls back
        // to stock-option mode on the UI thread, since that changes button state. Logins change
        // nothing.
        if (!islogin)
        {
            if (CompanyCollection.IsStockAccount(brokerAccount) && AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()) == brokerAccount)
            {
                Dispatcher.Invoke(() =>
                {
                    SetProductClass(ProductClass.StockOption);
                });
            }
        }
    }

    /// <summary>
    /// A change of main trader always resets to stock-option mode. Unlike the other handlers, this
    /// one calls SetProductClass without going through the dispatcher.
    /// </summary>
    private void StockOptionTradeCallerManager_StockOptionMainTraderChanged(BrokerAccount account)
    {
        if (account != AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount())
        {
            return;
        }
        SetProductClass(ProductClass.StockOption);
    }

    private void StockOptionTraderOperationBoardWidget_Loaded(object sender, RoutedEventArgs e)
    {
        // Each button takes half the width, so a 400-pixel panel gives two 200-pixel buttons. This
        // is done only once, on Loaded, so later resizes keep these widths.
        var widthValue = ActualWidth / 2;
        btnStockOption.Width = btnStock.Width = widthValue;
    }

    private UIElement GetRadioButtonBar()
    {
        StackPanel stackPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal
        };
        btnStockOption = GetRadioButton("股票期权", ProductClass.StockOption);
        btnStock = GetRadioButton("证券现货", ProductClass.Stock);

        stackPanel.Children.Add(btnStockOption);
        stackPanel.Children.Add(btnStock);
        // Checking the option button here matches the initial product class. The tab-change report
        // names the option order tab to match.
        btnStockOption.IsChecked = true;
        CbasCenter.SendCbas(112, FKeyInput.NormalOrder, FMouseInput.Text_change_TabSheet, new string[] { "股票期权交易", "期权下单" });
        return stackPanel;
    }

    //切换产品类型
    private void SetProductClass(ProductClass productClass)
    {
        // Only Stock and StockOption are accepted.
        if (productClass != ProductClass.Stock && productClass != ProductClass.StockOption)
        {
            return;
        }
        // The tab-change report is sent before the checks below, so it also goes out when the
        // switch is refused.
        CbasCenter.SendCbas(112, FKeyInput.NormalOrder, FMouseInput.Text_change_TabSheet, new string[] { "股票期权交易", productClass == ProductClass.StockOption ? "期权下单" : "证券下单" });
        // Stock mode is applied only if a linked stock account exists. Otherwise the method
        // returns without changing ProductClass or raising the event. OnProductClassChanged
        // detects this by reading ProductClass back afterwards.
        if (productClass == ProductClass.Stock && AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()) != null)
        {
            btnStockOption.IsChecked = false;
            btnStock.IsChecked = true;
        }
        else if (productClass == ProductClass.StockOption)
        {
            btnStock.IsChecked = false;
            btnStockOption.IsChecked = true;
        }
        else
        {
            return;
        }
        StockOptionUserManager.Current.ProductClass = productClass;
        AppService.GetService<IConsoleEventService>().InvokeStockOptionProductClassChanged(productClass);
    }

    #region 主合约改变通知

    /// <summary>
    /// Works out the expected product class from the main account's counter type and the new
    /// symbol. It switches on the UI thread only if that class differs from the current one. If
    /// there is no main account, or the result is neither class, nothing happens.
    /// </summary>
    private void Instance_MainCodeChanged(MainCodeChangedArg mainCodeArgs)
    {
        var brokerAccount = AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount();
        if (brokerAccount == null)
        {
            return;
        }
        var coutnerType = brokerAccount.GetCounterType();
        ProductClass expectedPClass = TradeHelper.GetDefaultProductClass(coutnerType, new Code_F(mainCodeArgs.Symbol));
        if (expectedPClass != ProductClass.StockOption && expectedPClass != ProductClass.Stock)
        {
            return;
        }
        if (expectedPClass != StockOptionUserManager.Current.ProductClass)
        {
            Dispatcher.Invoke(() =>
            {
                SetProductClass(expectedPClass);
            });
        }
    }

    #endregion 主合约改变通知

    #region 内部显示函数

    //获取产品分类切换的按钮
    private RadioButton GetRadioButton(string content, ProductClass productClass)
    {
        // Tag carries the ProductClass that OnProductClassChanged reads back. The handler is
        // attached to PreviewMouseLeftButtonDown, which runs before the click checks the button,
        // so IsChecked there still shows the state before the click.
        var button = new RadioButton();
        button.BorderThickness = new Thickness(0, 0, 1, 0);
        button.SetBorderBrushKey(BrushKeys.L2);
        button.Style = Application.Current.Resources["ProductClassButtonStyle"] as Style;
        button.Content = content;
        button.Tag = productClass;
        button.PreviewMouseLeftButtonDown += OnProductClassChanged;
        return button;
    }

    //更改当前产品类型(期权/现货)
    private async void OnProductClassChanged(object sender, RoutedEventArgs e)
    {
        // This is an async void handler, so any exception is logged here instead of reaching the
        // caller.
        try
        {
            RadioButton button = sender as RadioButton;
            // Clicking the button that is already selected does nothing.
            if (button.IsChecked.Value)
            {
                return;
            }

            ProductClass productClass = (ProductClass)button.Tag;
            //证券此时未登录
            if (productClass == ProductClass.Stock && AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()) == null)
            {
                if (StockOptionSettingManager.StockOptionConfig.StockSettingConfig.AutoLoginStock &&
                        StockOptionAccountManager.IsAccoutLogging)
                {
                    e.Handled = true;
                    btnStock.IsChecked = false;
                    btnStockOption.IsChecked = true;
                    return;
                }
                else
                {
                    StockLoginWindow loginWindow = new StockLoginWindow();
                    loginWindow.Owner = AppManager.GetInstance().StockOptionTradeMainWindow;
                    // The window is registered as a child window, and LoginWindow_Closed removes
                    // it again.
                    AppManager.GetInstance().StockOptionChildrenWindows.Add(loginWindow);
                    loginWindow.Closed += LoginWindow_Closed;
                    var loginResult = loginWindow.ShowDialog();
                    if (loginResult == StandardDialogResult.Cancel || loginResult == StandardDialogResult.Close)
                    {
                        return;
                    }
                }
            }
            // SetProductClass can still refuse Stock if no linked account exists after the dialog.
            // Reading ProductClass back catches that case and restores the option selection.
            button.IsChecked = true;
            SetProductClass(productClass);
            if (StockOptionUserManager.Current.ProductClass != productClass)
            {
                e.Handled = true;
                btnStock.IsChecked = false;
                btnStockOption.IsChecked = true;
                return;
            }

            // For stock, settlement confirmation is awaited before the default stock code is
            // applied.
            if (productClass == ProductClass.Stock)
            {
                await ShowSettlement(AppService.GetService<IStockOptionTradeCallerManagerService>().GetStockBrokerAccount(AppService.GetService<IStockOptionTradeCallerManagerService>().GetMainBrokerAccount()));
            }

            // The default code of the chosen class becomes the application code, so the board
            // shows a matching instrument after the switch.
            Code_F tempCode;
            if (productClass == ProductClass.StockOption)
            {
                tempCode = ThreeKeyBoard.DefaultStockOptionCode;
            }
            else
            {
                tempCode = ThreeKeyBoard.DefaultStockCode;
            }
            MainCodeArgs mainCodeArgs = new MainCodeArgs() { newCode = tempCode };
            StockOptionUserManager.Current.SetApplicationCode(mainCodeArgs);
            CbasCenter.SendCbas(112, FKeyInput.NormalOrder, FMouseInput.Text_change_TabSheet, new string[] { "切换至" + productClass.GetEnumDescription() + "下单", "三键下单" });
        }
        catch (Exception ex)
        {
            APMLogger.AddTradeExceptionAndLocal(ex, "StockOptionTraderOperationBoardWidget.OnProductClassChanged", ex.ToString() ?? "");
        }
    }

    private void LoginWindow_Closed(object sender, EventArgs e)
    {
        Window wind = sender as Window;
        if (AppManager.GetInstance().StockOptionChildrenWindows.Contains(wind))
        {
            AppManager.GetInstance().StockOptionChildrenWindows.Remove(sender as Window);
        }
    }

    private async Task ShowSettlement(BrokerAccount brokerAccount)
    {
        try
        {
            // A null account skips the check. An error result also leaves settlement untouched.
            // Confirmation is requested only when the returned value is negative, and that call is
            // not awaited.
            if (brokerAccount == null) return;
            ResultInfo<int> futureResult = await AppService.GetService<ITradeCallerService>().GetSettlementInfoConfirm(brokerAccount);
            if (!futureResult.IsError && futureResult.Data < 0)
            {
                AppService.GetService<ITradeCallerService>().SettlementInfoConfirm(brokerAccount);
            }
        }
        catch (Exception ex)
        {
            APMLogger.AddTradeExceptionAndLocal(ex, "StockOptionTraderOperationBoardWidget.ShowSettlement", ex.ToString() ?? "");
        }
    }

    private void SettlementWindow_UnConfirmSettlement()
    {
        SetProductClass(ProductClass.StockOption);
    }

    #endregion 内部显示函数
    /// <summary>
    /// Removes the three service subscriptions. The Loaded and button handlers are on this widget's
    /// own elements and are left in place.
    /// </summary>
    public void Dispose()
    {
        AppService.GetService<IConsoleEventService>().MainCodeChanged -= Instance_MainCodeChanged;
        AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionMainTraderChanged -= StockOptionTradeCallerManager_StockOptionMainTraderChanged;
        AppService.GetService<IStockOptionTradeCallerManagerService>().StockOptionTraderChanged -= StockOptionTradeCallerManager_StockOptionTraderChanged;
    }
}
