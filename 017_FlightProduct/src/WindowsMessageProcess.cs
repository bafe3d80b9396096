using Flight.API;
using Flight.Product.MultiTrade;
using Flight.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
    class WindowsMessageProcess
    {
        /// <summary>
        /// 窗口显示Key
        /// </summary>
        public Dictionary<WindowType, Action<bool?>> ActionList = new Dictionary<WindowType, Action<bool?>>();

        public WindowsMessageProcess()
        {
           ActionList.Add(WindowType.Multiaccount, MultiAccountWindow);
           ActionList.Add(WindowType.Login, LoginWindow);
        }
         
        internal void MultiAccountWindow(bool? showOrClose)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                VerificationHelper.VerificationGuest(new Action(() =>
                {
                    //CBAS埋点
                    var win = AppManager.GetInstance().GetOpenedWin<MultiAccountWindow>();
                    if (win == null)
                    {
                        CbasCenter.SendCbas(4354, FKeyInput.SerialKey, FMouseInput.None,
                            "交易", "期货交易",
                            "交易组管理");

                        var multiWindow = new MultiAccountWindow();
                        multiWindow.ShowDialog();
                    }
                    else
                    {
                        win.Close();
                    }
                }));
            });
        }

        void LoginWindow(bool? showOrClose)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                {
                    var win = AppManager.GetInstance().GetOpenedWin<LoginWindow>();
                    if (win is null) return;
                    if (showOrClose == false)
                    {
                        win.Close();
                        return;
                    }
                    if (win.Visibility == Visibility.Collapsed || win.Visibility == Visibility.Hidden)
                    {
                        if (!win.IsLoaded) return;
                        win.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        win.Visibility = Visibility.Collapsed;
                    }
                }
            });
        }
 
    }
}
