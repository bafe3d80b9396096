/*
 * Receives messages raised by the ApiController singleton and routes each to a handler chosen by
 * its MsgType, ignoring types with no handler. Window messages turn the text into a WindowType and
 * call that type's action from WindowsMessageProcess. Trade-start messages split the text on '|',
 * store the pieces as program arguments and open a login or multi-account window on the UI
 * dispatcher. Link-code messages check the code, sync the condition window and pass the code to
 * TradeFilter when linking is enabled. The subscription made in the constructor is removed by
 * Dispose or the finalizer.
 */
using Flight.API;
using Flight.Base;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Windows;


namespace Flight.Product
{
    class PrivotecMessageProcess:IDisposable
    {
        /// <summary>
        /// Dispatch table filled once in the constructor. Add throws on a repeated key, so each
        /// MsgType has one handler, though two types can share one, as both visibility messages do
        /// here.
        /// </summary>
        Dictionary<MsgType, Action<string>> FuncList = new Dictionary<MsgType, Action<string>>();
        WindowsMessageProcess windowsProcess = new WindowsMessageProcess();
        TradeFilter tradeFilter = new TradeFilter();
        public PrivotecMessageProcess()
        {
            FuncList.Add(MsgType.CloseWindow, CloseWindow);
            FuncList.Add(MsgType.WindowsVisible, ShowOrHiddenWindow);
            FuncList.Add(MsgType.ShowWindow, ShowWindow);
            FuncList.Add(MsgType.StartTradeMain, StartTradeMain);
            FuncList.Add(MsgType.LinkCode, HandleLinkCode);
            FuncList.Add(MsgType.TradeLockStatusChange, ChangeTradeLockStaus);
            FuncList.Add(MsgType.StartStockOptionTradeMain, StartStockOptionTradeMain);
            FuncList.Add(MsgType.StockOptionWindowsVisible, ShowOrHiddenWindow);
            FuncList.Add(MsgType.StockOptionCloseWindow, CloseStockOptionWindow);
            // Subscribed last, after the table is complete, so no message is routed to a
            // half-filled table.
            ApiController.Instance.OnApiControllerReceiveMsg += OnReceivePrivotecMsg;
        }

        ~PrivotecMessageProcess()
        {
            ApiController.Instance.OnApiControllerReceiveMsg -= OnReceivePrivotecMsg;
        }
        public void OnReceivePrivotecMsg(MsgType msgType,string msg)
        {
            if (FuncList.TryGetValue(msgType, out var func))
            {
                func(msg);
            }
        }
        void ShowWindow(string msg)
        {
            // Convert.ToInt32 gives 0 for a null string and throws FormatException for non-numeric
            // text, which escapes OnReceivePrivotecMsg. For example, "3" becomes WindowType 3.
            // Types with no entry in ActionList are ignored.
            WindowType type = (WindowType)Convert.ToInt32(msg);
            if (windowsProcess.ActionList.TryGetValue(type, out var windowsFunc))
            {
                windowsFunc(true);
            }
        }
        void ShowOrHiddenWindow(string msg)
        {
            WindowType type = (WindowType)Convert.ToInt32(msg);
            if (windowsProcess.ActionList.TryGetValue(type, out var windowsFunc))
            {
                // Passes null, not true or false as ShowWindow and CloseWindow do.
                windowsFunc(null);
            }
        }
        void CloseWindow(string msg)
        {
            WindowType type = (WindowType)Convert.ToInt32(msg);
            if (windowsProcess.ActionList.TryGetValue(type, out var windowsFunc))
            {
                windowsFunc(false);
            }
        }
        void CloseStockOptionWindow(string msg)
        {
            WindowType type = (WindowType)Convert.ToInt32(msg);
            if (windowsProcess.ActionList.TryGetValue(type, out var windowsFunc))
            {
                windowsFunc(false);
            }
        }
        void StartStockOptionTradeMain(string msg)
        {
            // Window creation is queued on the UI dispatcher, so this returns before the login
            // window opens.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // For example, "a|b|c" becomes three arguments.
                var list = msg.Split('|');
                Sdk.StockOptionUserManager.Current.ProgramArgs = list;
                var loginWindow = new StockOptionLoginWindow(null, null, StartType.Trade_StockOption);
                loginWindow.Show();
            });
        }
        void StartTradeMain(string msg)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var list = msg.Split('|');
                Sdk.UserManager.Current.ProgramArgs = list;
                // The start type is read only after ProgramArgs has been assigned.
                if (Sdk.UserManager.Current.CurrentStartType == StartType.Trade_MultiAccount)
                {
                    windowsProcess.MultiAccountWindow(true);
                    return;
                }
                if (Sdk.UserManager.Current.CurrentStartType == StartType.Trade_Contract_Series)
                {
                    // Substring(9) removes the nine characters of "OtherMsg=", so "OtherMsg=abc"
                    // passes "abc". If no argument has that prefix, null is passed.
                    var loginWindow = new LoginWindow(list.FirstOrDefault(s => s.StartsWith("OtherMsg="))?.Substring(9), null, StartType.Trade_Contract_Series);
                    loginWindow.Show();
                    return;
                }
                var loginWindow2 = new LoginWindow(null, null, Sdk.UserManager.Current.CurrentStartType);
                loginWindow2.Show();
            });
        }
        void HandleLinkCode(string msg)
        {
            Jalsavan.Sdk.Code_F code = new Jalsavan.Sdk.Code_F(msg);
            // Bad codes are logged and dropped before any UI work or linking.
            if (code.IsBad)
            {
                LogHelper.Quote.LogError($"trade linkcode error,symbol:{msg}");
                return;
            }

            // The null-conditional calls skip the condition sync when there is no application or
            // dispatcher. The sync is queued whether or not linking is enabled.
            Application.Current?.Dispatcher?.InvokeAsync(() =>
            {
                //同步条件
                ChangeConditionLineSetCode(code);
            });

            bool isNeedLinkCode = true;
            //连动
            if (code.IsStockOption() || code.IsStockOptionSubject())
            {
                isNeedLinkCode = Sdk.StockOptionSettingManager.StockOptionConfig.GeneralSetting.LinkCode;
            }
            else
            {
                isNeedLinkCode = Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<TradeSettings, bool>(s => s.Common.LinkCode); 
            }
             
            if (!isNeedLinkCode)
            {
                return;
            }
                   
            
            tradeFilter.AddApplicationCode(code);
        }


        /// <summary>
        /// 同步条件
        /// </summary>
        private void ChangeConditionLineSetCode(Jalsavan.Sdk.Code_F code)
        {
            // Does nothing unless condition orders are supported for the main broker account.
            if (!Jalsavan.Sdk.AppService.GetService<Privotec.Interface.IConditionSwitchService>().SupportCondiOrder(Jalsavan.Sdk.AppService.GetService<Privotec.Interface.ITradeCallerManagerService>().GetMainBrokerAccount())) return;

            var window = AppManager.GetInstance().GetOpenedWin<ConditionLineSetWindow>();
            // Only an already-open condition window is updated. None is created.
            if (window is not null) window.ConditionCodeChange(code);
        }

        /// <summary>
        /// 改变账号锁状态
        /// </summary>
        void ChangeTradeLockStaus(string msg)
        {
            var window = AppManager.GetInstance().GetOpenedWin<MultiTrade.MultiAccountWindow>();
            // Convert.ToBoolean takes "true" or "false" in any letter case, returns false for null
            // and throws on other text.
            var isLock = Convert.ToBoolean(msg);
            if (window != null)
            {
                window.SetTradeLockStatus(Convert.ToBoolean(msg));
            }

            //广播
            Jalsavan.Sdk.AppService.GetService<Privotec.Interface.Rpc.ITradeLockManagerService>().TradeLockStatusChange(isLock);
        }

        public void Dispose()
        {
            // The finalizer does the same unsubscription.
            ApiController.Instance.OnApiControllerReceiveMsg -= OnReceivePrivotecMsg;
        }
    }
}
