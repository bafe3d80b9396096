/*
 * Builds a console window: a tab control of monitoring and test pages, some of which exist only
 * when NewProtocol.CurrentToken is set at construction. Loading the window turns quote debug
 * logging on, starts the network and ProSDK pages, and puts a title with an always-on-top checkbox
 * into the title bar. Closing turns logging off and stops those pages along with the replay page.
 * The tab pages are created eagerly, except that the event tool page is rebuilt on selection if
 * its content has been cleared.
 */
namespace Privotec.BusinessModule;
using Flight.API;
using Jalsavan;
using Jalsavan.Sdk;
using System.Threading;

using Privotec.Api.Quotes;
using System.Windows;
using Privotec.UI.Controls;
using System.Windows.Controls;
using Privotec.Util;
using Privotec.Sdk.ModuleModel;
using Privotec.Sdk;
using Privotec.Core;

internal class MonitorWindow : PrivotecWindow
{
    private PrivotecTabControl MainTab { get; }
    /// <summary>
    /// Passes fixed flags to the PrivotecWindow base; the tabs below are built once here, so tab
    /// order matches the order of the Add calls.
    /// </summary>
    public MonitorWindow() : base(true, false)
    {
        MainTab = new PrivotecTabControl()
        {
            Margin = new Thickness(0, 0, 0, 0)
        };

        this.WorkPage = new NetWorkPage();
        this.SetResourceReference(StyleProperty, typeof(PrivotecWindow));
        this.Title = "Hevo控制台";

        MainTab.Items.Add(new TabItem()
        {
            Header = "行情",
            Content = this.WorkPage
        });

        MainTab.Items.Add(new TabItem()
        {
            Header = "交易",
            Content = ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeCapturePackage)
        });

        // The token is checked only during construction, so a token that appears later does not
        // add the message center, test or replay tabs.
        if(NewProtocol.CurrentToken != null)
        {
            MainTab.Items.Add(new TabItem()
            {
                Header = "消息中心",
                Content = new NotificationCapturePage()
            });
        }

        MainTab.Items.Add(new TabItem()
        {
            Header = "日志",
            Content = new LoggerPage()
        });

        if (NewProtocol.CurrentToken != null)
        {
            MainTab.Items.Add(new TabItem()
            {
                Header = "其他测试",
                Content = new OtherTestPage()
            });
        }

        MainTab.Items.Add(new TabItem()
        {
            Header = "数据检测",
            Content = new PushJobPage()
        });

        MainTab.Items.Add(new TabItem()
        {
            Header = "加载日志",
            Content = new PerformancePage()
        });

        MainTab.Items.Add(new TabItem()
        {
            Header = "远航版图标",
            Content = new PrivotecIconPage()
        });

        MainTab.Items.Add(new TabItem()
        {
            Header = "账户分析",
            Content = ModuleHost.CreatTradeWidget(TradeWidgetKeys.AccountAnalyze)
        });

        MainTab.Items.Add(new TabItem()
        {
            Header = "Http替换",
            Content = new HttpUrlReplacePage()
        });


        // Kept in a field so the selection handler can recognise this tab.
        eventToolItem = new TabItem()
        {
            Header = "事件注册分析",
            Content = new EventMessageToolPage()
        };
        MainTab.Items.Add(eventToolItem);

        if (NewProtocol.CurrentToken != null)
        {
            // ReplayPage stays null when there is no token, which is why closing stops it through
            // a null check.
            ReplayPage = new Privotec.BusinessModule.Monitor.M_QuoteReplayPage();
            MainTab.Items.Add(new TabItem()
            {
                Header = "行情回放",
                Content = ReplayPage
            });
        }

        ProSDKMonitorPage = new Privotec.BusinessModule.Monitor.M_ProSDKMonitorPage();
        MainTab.Items.Add(new TabItem()
        {
            Header = "ProSDK通信",
            Content = ProSDKMonitorPage
        });

        MainTab.SelectionChanged += MainTab_SelectionChanged;


        this.Closing += MonitorWindow_Closing;
        this.Loaded += MonitorWindow_Loaded;

        this.Content = MainTab;
        this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }

    TabItem eventToolItem;

    /// <summary>
    /// Field initializers run before the constructor body, so these nulls never overwrite the pages
    /// assigned in the constructor.
    /// </summary>
    NetWorkPage WorkPage =null;
    Monitor.M_QuoteReplayPage ReplayPage = null;
    Monitor.M_ProSDKMonitorPage ProSDKMonitorPage = null;

    private void MainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Content is already set at construction, so a page is built here only after something has
        // set it back to null.
        if (MainTab.SelectedItem == eventToolItem && eventToolItem.Content == null)
        {

            eventToolItem.Content = new EventMessageToolPage();
        }
    }

    private void MonitorWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Undoes the logging switch that MonitorWindow_Loaded turns on.
        LogHelper.Quote.EnableDebugLog = false;

        this.WorkPage.Stop();
        this.WorkPage.Clear();
        ReplayPage?.Stop();
        ProSDKMonitorPage?.Stop();
    }

    private void MonitorWindow_Loaded(object sender, RoutedEventArgs e)
    {
        LogHelper.Quote.EnableDebugLog = true;

        this.WorkPage.Start();
        ProSDKMonitorPage?.Start();

        // Starts unchecked, and its Checked and Unchecked handlers keep Topmost in step with the
        // box.
        var cb = new CheckBox() { Content = "置顶", IsChecked = false, Margin = new Thickness(10, 5, 10, 5), VerticalAlignment = VerticalAlignment.Center };
        cb.Checked += (object sender, RoutedEventArgs e) =>
        {
            this.Topmost = true;
        };
        cb.Unchecked += (object sender, RoutedEventArgs e) =>
        {
            this.Topmost = false;
        };

        // With LastChildFill false, the label and checkbox keep their natural widths and sit side
        // by side from the left.
        var panel = new DockPanel() { LastChildFill = false };
        var label = new TextBlock { Text = "Hevo控制台", VerticalAlignment = VerticalAlignment.Center };

        panel.AddChild(label, Dock.Left);
        panel.AddChild(cb, Dock.Left);
        this.SetTitleContent(panel);

        SetCanHitInTitle(panel);
    }
}
