/*
 * Starts the data process. It records this process as both the data app and the main BU in the IPC
 * dispatcher, then configures logging, encodings, DNS, rendering mode, product info, language,
 * modules, resources and hotkey hooks. After that it hands the WPF application to
 * FutureProDataProduct. When StartMainInstance returns, APM is stopped and the process is
 * terminated at once with exit code 0, skipping normal shutdown.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Flight.API;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.Sdk.Internals;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Privotec.Util.IPC;
using Privotec.Util.Logs;
using Jalsavan.Sdk;
using PrivotecCoreLanguage = Privotec.Core.PrivotecCoreLanguage;
using PrivotecCoreLanguageKey = Privotec.Core.LanguageKey;
using HotKeyRegister = Privotec.Sdk.HotKeyRegister;

namespace Product.Data
{
    public class FutureProDataApplication : Application
    {
        public const string ProductName = "同花顺期货通";
        public const string ProductTypeName = "Product.FuturePro.FutureProProduct";
        public const string ProductId = "PrivotecFuturePro";

        public static void RunInstance(string[] args)
        {
            // 在 data 进程中设置所有进程标识符
            int currentProcessId = Process.GetCurrentProcess().Id;
            // DataProcessMessageHub's static constructor throws unless DataAppPID equals the
            // current PID, so this must be set before the hub is first used.
            IPCMessageDispatcher.DataAppPID = currentProcessId;
            IPCMessageDispatcher.MainBuAppPID = currentProcessId;
            IPCMessageDispatcher.CurrentProcessRole = "happ";
            IPCMessageDispatcher.CurrentWindowId = "data";

            ProductInfo.Current.ProductId = ProductId;
            // Logs go under the temp folder, in a subfolder per product ID and executable version.
            LogManager.CurrentLoggerModel.LogFilePath = $@"{Path.GetTempPath()}Privotec\{ProductId}\{ApplicationHelper.GetExeVersion()}";

            // Registers the code-page encodings that .NET Core does not include by default.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // main thread 使用 IAdOperationService，因此先启动
            Task? adTask = Task.Run(async () =>
            {
                await AppService.GetService<IAdOperationService>().InitOperation();
            });

            var dataApp = new FutureProDataApplication();

            // Application.Current is set by the Application constructor, so these handlers can
            // only be attached after dataApp is created.
            Current.DispatcherUnhandledException += ExceptionHelper.FinalHandler;
            AppDomain.CurrentDomain.UnhandledException += ExceptionHelper.FinalHandlerFromUnUIThread;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += ExceptionHelper.TaskExceptionHandler;

            // DNS setup runs in the background; a failure is logged and does not stop startup.
            Task.Run(() =>
            {
                try
                {
                    DnsManager.SetHostOverrideEnabledState(HostOverrideEnabledState.Disabled);
                    DnsManager.Instance.RequsetSDKHost("");
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError(ex.ToString());
                }
            });

            var tempPath = AppDomain.CurrentDomain.BaseDirectory + @"users\softLink.txt";
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }

            // Either marker file switches WPF rendering to software-only for this process.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"users\softLinkNew.txt")
                || File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"users\softLink.txt"))
            {
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                LogHelper.Quote.LogInfo("使用软连接模式");
            }

            ApiController.Instance.ProductType = ProductType.期权;

            string sProductFile = AppDomain.CurrentDomain.BaseDirectory + "Product.xml";
            ProductInfo.Current.Init(sProductFile);

            //获取语言
            string languageId = LanguageManager.Current.GetValue(LanguageConfigKeys.LanguageId);
            string baseFontSize = LanguageManager.Current.GetValue(LanguageConfigKeys.BaseFontSize);
            string fontWeight = LanguageManager.Current.GetValue(LanguageConfigKeys.FontWeight);

            // en_us maps to American and zh_tw to HKAndTW; any other value, including an empty
            // one, falls back to Chinese.
            if (languageId == "en_us")
            {
                PrivotecCoreLanguage.Current = PrivotecCoreLanguageKey.American;
            }
            else if (languageId == "zh_tw")
            {
                PrivotecCoreLanguage.Current = PrivotecCoreLanguageKey.HKAndTW;
            }
            else
            {
                PrivotecCoreLanguage.Current = PrivotecCoreLanguageKey.Chinese;
            }

            ModuleHost.Start();

            ResourcesManager.Current.Init();

            //获取主题
            string theme = ThemeManager.Current.GetValue(ThemeConfigKeys.ThemeName);

            // Applies theme, language and font settings into the application's resources, which
            // depends on the Init call above.
            ResourcesManager.Current.Apply(dataApp.Resources, theme, languageId, baseFontSize, fontWeight);

            HotKeyWindow.PrivotecWindowPreviewKeyDownEvent += HotKeyRegister.PrivotecWindowPreviewKeyDownEvent;
            HotKeyWindow.PrivotecWindowKeyDownEvent += HotKeyRegister.PrivotecWindowKeyDownEvent;
            PrivotecWindow.PrintLogEvent += PrivotecWindow_PrintLogEvent;
            PrivotecPopUp.PrivotecPopUpPreviewKeyDownEvent += HotKeyRegister.PrivotecPopUpPreviewKeyDownEvent;
            PrivotecPopUp.PrivotecPopUpKeyDownEvent += HotKeyRegister.PrivotecPopupKeyDownEvent;

            AppContext.SetSwitch("TestSwitch.LocalAppContext.DisableCaching", true);

            var productData = new FutureProDataProduct();
            productData.StartMainInstance(dataApp, adTask, args);

            // data发送停止ping的消息
            APMImport.ApmStop();
            // 退出Data进程
            Privotec.UI.Theming.WinApi.TerminateProcess(Privotec.UI.Theming.WinApi.GetCurrentProcess(), 0);
        }

        /// <summary>
        /// Forwards window log messages to the quote log.
        /// </summary>
        private static void PrivotecWindow_PrintLogEvent(string msg)
        {
            LogHelper.Quote.LogInfo(msg);
        }
    }
}
