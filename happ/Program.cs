using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.Sdk.MultiScreen;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Privotec.Util.IPC;
using Product.FuturePro;

namespace Happ
{
    /// <summary>
    /// The terminal's executable. Started without "--bu" it is the data process
    /// (<c>Product.Data.FutureProDataApplication.RunInstance</c>), which launches itself again as
    /// <c>happ.exe --bu DataAppProcessId=.. ParentEventName=.. ChildEventName=.. IsMainBu=.. WindowId=..</c>
    /// for each window process (<c>DataProcessMessageHub.TryLaunchBuApp</c>).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (FutureProProduct.IsBuStart(args))
            {
                // A window process: the handshake with the data process that launched it; it lives
                // as long as that process does, showing its layout window where WPF runs (not under Mono).
                if (!FutureProProduct.StartBuInstance(args))
                    return 1;
                if (Type.GetType("Mono.Runtime") == null)
                    RunWindowProcess();
                else
                    WaitForDataProcess();
                return 0;
            }
            RunDataProcess(args);
            return 0;
        }

        private static void WaitForDataProcess()
        {
            while (Process.GetProcesses().Any(p => p.Id == IPCMessageDispatcher.DataAppPID))
                Thread.Sleep(1000);
        }

        /// <summary>
        /// The window process's WPF application: the signed-in user the data process serves, the
        /// modules, the theme and language as the data process applies them, the key events handed
        /// to HotKeyRegister as the data process hooks them, the draw-line tool's host, and the layout
        /// window of this process's entry (WindowId) in the multi-screen project. It ends with the
        /// data process, or when its window is closed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunWindowProcess()
        {
            var userName = InitUser();
            var app = new Application();
            ModuleHost.Start();
            ResourcesManager.Current.Init();
            ResourcesManager.Current.Apply(app.Resources, ThemeManager.Current.GetValue(ThemeConfigKeys.ThemeName), LanguageManager.Current.GetValue(LanguageConfigKeys.LanguageId),
                LanguageManager.Current.GetValue(LanguageConfigKeys.BaseFontSize), LanguageManager.Current.GetValue(LanguageConfigKeys.FontWeight));
            HotKeyWindow.PrivotecWindowPreviewKeyDownEvent += HotKeyRegister.PrivotecWindowPreviewKeyDownEvent;
            HotKeyWindow.PrivotecWindowKeyDownEvent += HotKeyRegister.PrivotecWindowKeyDownEvent;
            PrivotecPopUp.PrivotecPopUpPreviewKeyDownEvent += HotKeyRegister.PrivotecPopUpPreviewKeyDownEvent;
            PrivotecPopUp.PrivotecPopUpKeyDownEvent += HotKeyRegister.PrivotecPopupKeyDownEvent;
            // Its layout window's chart groups make draw-line tools: the tool gets its host first, as
            // in the data process.
            Product.FuturePro.Chart.DrawLineToolHost.HandOn(userName, ResourcesManager.Current.ThemeName == ResourcesManager.DefaultThemeName);
            var entry = MultiScreenWindowMaker.GetDefaultMultiScreenProject()?.WindowsData?.Find(w => w.ID == IPCMessageDispatcher.CurrentWindowId);
            MultiScreenWindowMaker.GetWindowByData(entry)?.Show();
            Task.Run(() =>
            {
                WaitForDataProcess();
                app.Dispatcher.Invoke(app.Shutdown);
            });
            app.Run();
        }

        /// <summary>
        /// The user the data process serves (IUserRecordHistoryService.GetAuthToken), set as the data
        /// process's login sets it: the login token (NewProtocol, DataCenter.UserToken), InnerUser (the
        /// per-user folders), then the personal settings and the hotkeys, as the data process loads
        /// them after login. Returns the user name as the user typed it.
        /// </summary>
        private static string InitUser()
        {
            var auth = AppService.GetService<IUserRecordHistoryService>().GetAuthToken();
            NewProtocol.UserName = auth.InputedUserName;
            NewProtocol.Password = auth.Password;
            NewProtocol.CurrentToken = new AuthTokenV1
            {
                AuthPublicKey = new AuthPublicKey(auth.AuthPublicKey, 0, null),
                Info = new AuthSessionInfo(auth.AuthSessionInfo, 0, null, auth.InputedUserName, auth.Password),
                AuthPassport = new AuthPassport(auth.AuthPassport, 0, null),
            };
            NewProtocol.DataCenter.UserToken = NewProtocol.CurrentToken;
            var info = NewProtocol.CurrentToken.Info;
            InnerUser.Init(info.UserID, info.InputUserName, info.Account);
            personal_center.instance.init_personal_configuration();
            HotKeyManager.LoadHotKeyXml();
            return auth.InputedUserName;
        }

        /// <summary>
        /// The data process (a WPF application). In a method of its own, so that a window process
        /// started with "--bu" under Mono never loads the WPF types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunDataProcess(string[] args)
        {
            Product.Data.FutureProDataApplication.RunInstance(args);
        }
    }
}
