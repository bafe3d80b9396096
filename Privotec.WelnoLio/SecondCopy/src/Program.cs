/*
 * Starts a helper process for the client: with at least one argument, it registers extra text
 * encodings, copies the startup settings from the first argument into HappData, and starts
 * logging. It then creates the WPF Application and hooks handlers for UI-thread, AppDomain and
 * unobserved-task exceptions. Next it builds FutureHelperProduct and starts the GMS client, then
 * blocks in the dispatcher loop. Most setup order matters because later steps read the HappData
 * values that InitParam fills in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Privotec.MqApi;
using Privotec.WelnoLio.GMSClientSDK;

namespace Privotec.WelnoLio
{
    internal class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // With no arguments the process returns before the logger is initialised.
            if (args == null || args.Count() == 0)
            {
                return;
            }

            //注册Gb18030编码，防止网关电话到时能够通过。
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            // This must run before FutureHelperProduct is built, because its constructor reads
            // HappRecievePort, HappSendPort and HappProcessId.
            InitParam(args);

            Logger.InitLogger();
            Logger.LogInfo("启动副进程");

            // The Application has to exist before the next line, since Application.Current is null
            // until one is created.
            Application application = new Application();
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            // The constructor starts the message server, the two-minute resource timer and the
            // one-second watch on the client process; the instance is not kept in a variable that
            // is used later.
            var productType = new FutureHelperProduct();

            GMSClientManager.GetInstance().StartGMSClient();
            // Run blocks on the dispatcher loop until the application shuts down or the process is
            // ended.
            application.Run();
        }

        private static void InitParam(string[] args)
        {
            if (args.Count() == 0)
            {
                return;
            }

            // Only args[0] is read, as comma-separated pairs such as "Version=1,ProcessId=42".
            var appArgs = args[0].Split(',');

            foreach (var appArg in appArgs)
            {
                // The split happens at every '=', so only the text between the first and second
                // '=' is stored; parts without '=' and unknown keys are ignored.
                var arr = appArg.Split('=');
                if (arr.Length > 1)
                {
                    if (arr[0] == "HappSendPort")
                    {
                        HappData.HappSendPort = arr[1];
                    }
                    else if (arr[0] == "HappRecievePort")
                    {
                        HappData.HappRecievePort = arr[1];
                    }
                    else if (arr[0] == "Version")
                    {
                        HappData.HappVersion = arr[1];
                    }
                    else if (arr[0] == "ProcessId")
                    {
                        // A non-numeric ProcessId throws here, before any exception handler has
                        // been registered.
                        HappData.HappProcessId = Convert.ToInt32(arr[1]);
                    }
                }
            }
        }

        static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {

            // Marking the exception handled keeps the dispatcher loop running. A repeated
            // exception is only logged, not traced or reported.
            e.Handled = true;
            if (!HealthReport.IsRepeatException(e.Exception))
            {
                TraceIDControl.instance.AddErrorTraceAndLog(e.Exception, "FutureHelper-FinalHandler", $"FinalHandler Occurs Exception：{e.Exception}");
                HealthReport.SendReport(e.Exception);
                if (e.Exception != null && e.Exception.InnerException != null)
                {
                    Logger.LogError($"FinalHandler Occurs  InnerExcetion：{e.Exception.InnerException}");
                }
                
            }
            else
            {
                Logger.LogError($"FinalHandler Occurs Repeat Exception ,Message:{e.Exception}");
            }
          
   
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                if (!HealthReport.IsRepeatException(e.ExceptionObject as Exception))
                {
                    Exception exception = e.ExceptionObject as Exception;
                    // A terminating exception is traced as a breakdown, any other as an error; an
                    // OutOfMemoryException gets its own code in both cases.
                    if (e.IsTerminating)
                    {
                        TraceIDControl.instance.AddTraceIdOneParam(TraceModuleType.HelperBreakDown, "FutureHelper-FinalHandlerFromUnUIThread", e.ExceptionObject is OutOfMemoryException ? TraceCodeType.OutMemory : TraceCodeType.Defualt);
                    }
                    else
                    {
                        TraceIDControl.instance.AddTraceIdOneParam(TraceModuleType.HelperError, "FutureHelper-FinalHandlerFromUnUIThread", e.ExceptionObject is OutOfMemoryException ? TraceCodeType.OutMemory : TraceCodeType.Defualt);
                    }

                    HealthReport.SendReport(exception);
                    // The message box and the log call run on the UI thread through Invoke, and
                    // the null checks skip them when no Application or dispatcher exists.
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        try
                        {
                            if (HappData.IsInnerUser)
                            {
                                MessageBox.Show($"System Error发生异常{e.ExceptionObject as Exception}");
                            }
                            Logger.LogError($"FinalHandlerFromUnUIThread Occurs Exception ,Message:{e.ExceptionObject as Exception}");
                        }
                        catch(Exception ex)
                        {
                            Logger.LogError($"FinalHandlerFromUnUIThread Invoke Error,Message:{ex}");
                        }
                       
                    });
                }
                else
                {
                    Logger.LogError($"FinalHandlerFromUnUIThread Occurs Repeat Exception ,Message:{e.ExceptionObject as Exception}");
                }
            }
            catch(Exception ex)
            {
                // A failure while reporting is caught here, so the handler itself does not throw.
                TraceIDControl.instance.AddErrorTraceAndLog(ex, "FutureHelper-FinalHandlerFromUnUIThread", "FinalHandlerFromUnUIThread Catch Exception ,Message:"+ex.ToString());
            }
            
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {

            try
            {
                if (e.Exception != null)
                {
                    foreach (var ex in e.Exception.InnerExceptions)
                    {
                        // Socket exceptions from unobserved tasks are skipped, with no trace or
                        // report.
                        if (!(ex is System.Net.Sockets.SocketException))
                        {
                            TraceIDControl.instance.AddErrorTraceAndLog(ex, "FutureHelper-TaskExceptionHandler", $"来自：{ex.Source}{Environment.NewLine}异常内容：{ex.Message} 堆栈:{ex.StackTrace}");
                            HealthReport.SendReport(ex);
                        }
                    }
                }

                return;
            }
            catch (Exception ex)
            {

                Logger.LogFatal("FutureHelper-TaskExceptionHandler Exception:" + ex.ToString());
                return;
            }
            finally
            {

                // Because this runs in finally, the exception is marked observed on every path,
                // including when reporting fails.
                e.SetObserved();
            }
        }
    }
}
