/*
 * Builds a WPF trade window for one broker account: a title bar, a header row with the account's
 * equity, available funds and usage rate, and a side list that switches a frame between capital,
 * settlement history, password and certificate pages. The constructor creates the page widgets,
 * subscribes to the trade data center's asset-change event, builds the view and hooks the Loaded,
 * Closing and hotkey handlers. Asset figures arrive in two ways: from the event, marshalled onto
 * the dispatcher, or from an explicit request made whenever the capital page is selected. Both
 * feed UpdateTitleBarAccountInfo. The Closing handler removes the event subscription made in the
 * constructor.
 */
#region

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Flight.Base;
using Flight.Product.SettlementQryAndPwdPage;
using Privotec.CompositeControl;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;

#endregion

namespace Flight.Product;

public class SettleQryAndMfyPwdWindow : TradeWindow
{
    private DockPanel MainPanel = new()
    {
        HorizontalAlignment = HorizontalAlignment.Stretch,
        VerticalAlignment = VerticalAlignment.Stretch
    };

    /// <summary>
    /// LastChildFill is off, so the close button docked right stays at the right edge instead of
    /// stretching over the remaining width.
    /// </summary>
    private DockPanel dpanelTitleBar = new() { HorizontalAlignment = HorizontalAlignment.Stretch, LastChildFill = false };
    private Label lblTitle = new()
    {
        Padding = new Thickness(0),
        VerticalAlignment = VerticalAlignment.Center,
        VerticalContentAlignment = VerticalAlignment.Center,
        FontWeight = FontWeights.ExtraBold
    };

    public FlightSystemButton CloseButton = new() { ButtonType = FlightSystemButtonType.Close };

    private DockPanel accountPanel = new() { HorizontalAlignment = HorizontalAlignment.Stretch, LastChildFill = false };
    private Label lblBalance = new()
    {
        Padding = new Thickness(0),
        VerticalAlignment = VerticalAlignment.Center,
        VerticalContentAlignment = VerticalAlignment.Center,
        FontSize = 14,
    };
    private Label lblAvailable = new()
    {
        Padding = new Thickness(0),
        VerticalAlignment = VerticalAlignment.Center,
        VerticalContentAlignment = VerticalAlignment.Center,
    };
    private Label lblUserRate = new()
    {
        Padding = new Thickness(0),
        VerticalAlignment = VerticalAlignment.Center,
        VerticalContentAlignment = VerticalAlignment.Center,
    };
    private Label lblNameInfo = new()
    {
        Padding = new Thickness(0),
        VerticalAlignment = VerticalAlignment.Center,
        VerticalContentAlignment = VerticalAlignment.Center,
        FontWeight = FontWeights.ExtraBold,
    };

    /// <summary>
    /// The order of the items added in CreateOptionList must match the index cases in
    /// SettingOption_SelectionChanged.
    /// </summary>
    private ListBox listSettingOption = new()
    {
        MinWidth = 130,
        VerticalAlignment = VerticalAlignment.Stretch,
        BorderThickness = new Thickness(0, 1, 1, 0)
    };

    private Frame frameOptionPage = new()
    {
        HorizontalAlignment = HorizontalAlignment.Stretch,
        VerticalAlignment = VerticalAlignment.Stretch,
        MinWidth = 800,
        NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden,
        BorderThickness = new Thickness(0, 1, 0, 0)
    };

    private CapitalStatusWidget capitalStatusWidget;
    private HisSettlementWidget hisSettlementWidget;
    private MotifyPwdWidget motifyPwdWidget;
    private TradeCertQueryWidget _certQueryWidget;

    public BrokerAccount Account
    {
        get;
        set;
    }

    /// <summary>
    /// Account must be set and the widgets created before InitView runs. CreateAccountBar reads
    /// Account.AccountID, and CreateOptionList selects the first item, which immediately navigates
    /// to capitalStatusWidget.
    /// </summary>
    public SettleQryAndMfyPwdWindow(Window parentWin, BrokerAccount account) : base(false)
    {
        HideCaptionBar();
        Owner = parentWin;
        SetShowInTaskbar(false);
        Content = MainPanel;
        Height = 500;
        Width = 1000;
        // The window is centred using only the main window's size, not its position. With a main
        // width of 1600, Left is (1600 - 1000) / 2 = 300. A main window narrower than 1000 gives 0
        // through Math.Max.
        Left = Math.Max((Application.Current.MainWindow.Width - Width) / 2, 0);
        Top = Math.Max((Application.Current.MainWindow.Height - Height) / 2, 0);
        Left = Left < 0 ? 0 : Left;
        Top = Top < 0 ? 10 : Top;

        Account = account;
        capitalStatusWidget = new CapitalStatusWidget();
        hisSettlementWidget = new HisSettlementWidget(account);
        motifyPwdWidget = new MotifyPwdWidget(account);
        // This handler is attached to a service-wide event and must be removed again in the
        // Closing handler.
        Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeDataCenterService>().OnAssetInfoChanged += AssestCenter_OnAssetInfoChanged;
        _certQueryWidget = new TradeCertQueryWidget(account);

        InitView();

        Loaded += SettleQryAndMfyPwdWindow_Loaded;
        Closing += SettleQryAndMfyPwdWindow_Closing;
        PreviewKeyDownAction += HotKeyHandle;
        EnableDragging();
    }
    #region 事件处理函数

    /// <summary>
    /// The event's own arguments are ignored. On any notification the asset is fetched again for
    /// this window's Account, and nothing is done when no asset is cached. The UI update is queued
    /// on the dispatcher at Background priority, and the capital widget is refreshed only while it
    /// is visible.
    /// </summary>
    private void AssestCenter_OnAssetInfoChanged(BrokerAccount account, AssetInfo assetInfo)
    {
        AssetInfo asset = Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeDataCenterService>().GetAssetInfo(Account);
        if (asset == null)
        {
            return;
        }

        Dispatcher.BeginInvoke(new Action(() => {
            UpdateTitleBarAccountInfo(asset);
            if (capitalStatusWidget.IsVisible)
            {
                capitalStatusWidget.UpdateCapital(asset);
            }
        }), DispatcherPriority.Background);
    }
    /// <summary>
    /// The two branches split accounts by type. AccountDetailQuery closes the window only for
    /// accounts that are neither stock nor stock option accounts, and
    /// StockOptionAccountBalanceQuery only for those that are. In both cases the window closes,
    /// marks the key handled and sends the same hotkey again through HotKeyManager.
    /// </summary>
    private void HotKeyHandle(HotkeyEnum hotkeyEnum, object sender, KeyEventArgs e)
    {
        if (hotkeyEnum == HotkeyEnum.AccountDetailQuery)
        {
            if (!IsVisible || CompanyCollection.IsStockOptionAccount(Account) || CompanyCollection.IsStockAccount(Account))
            {
                return;
            }
            Close();
            e.Handled = true;

            HotKeyManager.SendAction(hotkeyEnum);
        }
        else if (hotkeyEnum == HotkeyEnum.StockOptionAccountBalanceQuery)
        {
            if (!IsVisible || (!CompanyCollection.IsStockOptionAccount(Account) && !CompanyCollection.IsStockAccount(Account)))
            {
                return;
            }
            Close();
            e.Handled = true;

            HotKeyManager.SendAction(hotkeyEnum);
        }
    }
    private void SettleQryAndMfyPwdWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // This replaces the parentWin owner set in the constructor with the application's main
        // window once the window has loaded.
        Owner = Application.Current.MainWindow;
    }

    private void SettleQryAndMfyPwdWindow_Closing(object sender, CancelEventArgs e)
    {
        Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeDataCenterService>().OnAssetInfoChanged -= AssestCenter_OnAssetInfoChanged;
        // Content is detached only when a caption bar exists.
        if (CaptionBar != null)
        {
            Content = null;
        }
    }

    /// <summary>
    /// Index 3 exists only when the certificate item was added, so stock and stock option accounts
    /// reach at most case 2. Only the capital page also requests fresh asset data, awaited after
    /// navigation.
    /// </summary>
    private async void SettingOption_SelectionChanged(object ob, EventArgs e)
    {
        switch (listSettingOption.SelectedIndex)
        {
            case 0:
                frameOptionPage.Navigate(capitalStatusWidget);
                await UpdateAccountInfo();
                break;
            case 1:
                frameOptionPage.Navigate(hisSettlementWidget);
                break;
            case 2:
                frameOptionPage.Navigate(motifyPwdWidget);
                break;
            case 3:
                frameOptionPage.Navigate(_certQueryWidget);
                break;
            default:
                frameOptionPage.Navigate(capitalStatusWidget);
                break;
        }
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
    #endregion

    #region 界面

    /// <summary>
    /// Children are added in DockPanel order: the title bar and account bar take the top edge
    /// first, then the option list and the frame take what remains.
    /// </summary>
    private void InitView()
    {
        MainPanel.SetBackgroundKey(BrushKeys.F1);

        CreateTitleBar();
        MainPanel.AddChildFLight(dpanelTitleBar, Dock.Top);

        CreateAccountBar();
        MainPanel.AddChildFLight(accountPanel, Dock.Top);

        CreateOptionList();
        listSettingOption.SetBorderBrushKey(BrushKeys.L1);
        frameOptionPage.SetBorderBrushKey(BrushKeys.L1);

        MainPanel.AddChildFLight(listSettingOption);
        MainPanel.AddChildFLight(frameOptionPage);
    }

    private void CreateTitleBar()
    {
        Image settelImage = new()
        {
            Height = 24,
            Width = 24,
            Margin = new Thickness(4, 3, 8, 3),
            Source = CreateIconImageSource()
        };

        dpanelTitleBar.AddChildFLight(settelImage);

        lblTitle.Content = "账单查询及密码证书管理";
        dpanelTitleBar.AddChildFLight(lblTitle);

        CloseButton.Click += CloseButton_Click;
        // The close button is attached to the Click handler before it is added, so it works as
        // soon as the bar is shown.
        dpanelTitleBar.AddChildFLight(CloseButton, Dock.Right);
        dpanelTitleBar.SetBackgroundKey(BrushKeys.F3);
        dpanelTitleBar.Height = 30;
    }

    private void CreateAccountBar()
    {
        accountPanel.Margin = new Thickness(0, 0, 0, 1);
        accountPanel.SetBackgroundKey(BrushKeys.F1);

        lblNameInfo.Content = Account.AccountID;
        lblNameInfo.Margin = new Thickness(40, 10, 0, 10);
        lblNameInfo.FontSize = 15;
        accountPanel.AddChildFLight(lblNameInfo);

        lblUserRate.Margin = new Thickness(0, 10, 20, 10);
        lblUserRate.FontSize = 14;
        lblAvailable.Margin = new Thickness(0, 10, 15, 10);
        lblAvailable.FontSize = 14;
        lblBalance.Margin = new Thickness(0, 10, 15, 10);
        lblBalance.FontSize = 14;
        // The right-docked labels stack inward in the order they are added. Usage rate sits at the
        // far right, and from left to right the row reads balance, available, usage rate.
        accountPanel.AddChildFLight(lblUserRate, Dock.Right);
        accountPanel.AddChildFLight(lblAvailable, Dock.Right);
        accountPanel.AddChildFLight(lblBalance, Dock.Right);
    }

    private void CreateOptionList()
    {
        listSettingOption.SetBackgroundKey(BrushKeys.F1);
        ListBoxItem settelCatItem = CreateListItem("资金状况");
        listSettingOption.Items.Add(settelCatItem);
        listSettingOption.Items.Add(CreateListItem("历史账单"));
        listSettingOption.Items.Add(CreateListItem("密码修改"));
        // The certificate page is offered only to accounts that are neither stock option nor stock
        // accounts, so the list has three or four items.
        if (!CompanyCollection.IsStockOptionOrStockAccount(Account))
        {
            listSettingOption.Items.Add(CreateListItem("证书管理"));
        }
        listSettingOption.SelectionChanged += SettingOption_SelectionChanged;
        // Selecting the item after the handler is subscribed raises SelectionChanged during
        // construction. This shows the capital page and starts the first asset request.
        listSettingOption.SelectedItem = settelCatItem;
    }

    private ListBoxItem CreateListItem(string option)
    {
        ListBoxItem item = new()
        {
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
            Height = 24,
        };
        item.SetForegroundKey(BrushKeys.DataUnchanged);
        item.Content = option;
        return item;
    }

    /// <summary>
    /// The request is awaited first and the cached asset is read afterwards. If nothing is cached,
    /// the labels and capital widget keep their previous values.
    /// </summary>
    private async Task UpdateAccountInfo()
    {
        await Jalsavan.Sdk.AppService.TradeDataCenter.RequestAssetInfo(Account, "SettlementQryAndPwdModifyWindow", false);
        AssetInfo asset = Jalsavan.Sdk.AppService.TradeDataCenter.GetAssetInfo(Account);
        if (asset == null)
        {
            return;
        }

        UpdateTitleBarAccountInfo(asset);
        capitalStatusWidget.UpdateCapital(asset);
    }

    private void UpdateTitleBarAccountInfo(AssetInfo asset)
    {
        // The usage rate is one minus available over current balance, with 0 passed to Divide as
        // its third argument. For available 30,000 and balance 100,000 the quotient is 0.3, so the
        // rate is 0.7, shown by the "P" format as a culture-formatted percentage.
        double rate = 1 - asset.Available.Divide(asset.CurrentBalance, 0);
        double balance = 0;
        // The MarketEquity setting decides whether the header shows market value or current
        // balance. Either figure is floored, so 12345.67 is displayed as 12345.
        bool isMarketValue = Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.MarketEquity);
        if (isMarketValue)
        {
            balance = Math.Floor(asset.MarketValue);
        }
        else
        {
            balance = Math.Floor(asset.CurrentBalance);
        }

        lblBalance.Content = string.Format("{0}: {1}", isMarketValue ? "市值权益" : "权益", balance);
        lblAvailable.Content = string.Format("可用资金: {0}", Math.Floor(asset.Available));
        lblUserRate.Content = string.Format("资金使用率: {0}", rate.ToString("P"));
    }
    #endregion
}
