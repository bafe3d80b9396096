/*
 * Opens WPF windows for the indicator manager and trade settings, running the work on the
 * application dispatcher so the UI is touched from its own thread.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk.ModuleModel;
using Jalsavan.Sdk;

namespace Product.Data;

internal class DpWindowManageServiceHandler : IWindowManageService
{
    public async Task ShowIndicatorWinAsync(string pageName, PeriodDto period, string indicatorId, IndicatorManagerBtnListDto indicatorBtnList, IndicatorManagerFromType fromType,SecurityDto security)
    {
        // InvokeAsync with an async lambda yields an operation wrapping a Task; the first await
        // gets that Task and the second waits for the indicator window call to finish.
        await await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
        {
            await IndicatorWindowManager.Instance.ShowIndicatorWinAsync(pageName,period.ToModel(), indicatorId, indicatorBtnList, fromType,security.ToModel());
        });
    }
    /// <summary>
    /// One cached settings window, cleared on Closed so the next request builds a new one.
    /// </summary>
    private System.Windows.UIElement _tradeSettingsWindow;
    public void ShowTradeSettingWindow(BrokerAccount brokerAccount = null, Privotec.Interface.Rpc.SettingType settingType = Privotec.Interface.Rpc.SettingType.预下单设置)
    {
        // Fire-and-forget: the method returns before the window is created or shown.
        _ = System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
        {
            if (brokerAccount == null)
                brokerAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            // The account is set only when the window is created, so a later call with another
            // account while it is open just switches the page.
            if (this._tradeSettingsWindow == null)
            {
                this._tradeSettingsWindow = ModuleHost.CreatTradeWidget(TradeWidgetKeys.TradeSettings);
                (_tradeSettingsWindow as IAccountSettable)?.SetAccount(brokerAccount);
                (_tradeSettingsWindow as System.Windows.Window).Closed += TradeSettingsWindow_Closed;
            }
            (_tradeSettingsWindow as ITradeSettingsWindowRoute)?.GotoPage(settingType);
        });
    }

    private void TradeSettingsWindow_Closed(object sender, EventArgs e)
    {
        this._tradeSettingsWindow = null;
    }
}
