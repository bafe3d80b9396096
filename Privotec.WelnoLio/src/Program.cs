/*
 * Starts a helper process. It reads its settings from one comma-separated first argument, starts
 * logging, and registers handlers for unhandled exceptions from the UI dispatcher, from other
 * threads and from unobserved tasks. It then starts the helper and client services and runs the
 * WPF dispatcher loop. The handlers record traces and pass exceptions to HealthReport, so an
 * exception that was already reported is only logged again.
 */
using Privotec.MqApi;
using Privotec.WelnoLio.GMSClientSDK;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Privotec.WelnoLio
{
    /// <summary>
    /// Helper Process 副进程
    /// </summary>
    class Program
    {
        /// <summary>
        /// A WPF Application requires a single-threaded apartment on its UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Without arguments the process exits before any logging exists.
            if (args == null || args.Count() == 0)
            {
                return;
            }

            // This runs before the exception handlers are registered, so a parse failure here ends
            // the process without a report.
            InitParam(args);

            Logger.InitLogger();
            
            Logger.LogInfo("启动副进程");

            // Application.Current is null until this instance exists, and the next line relies on
            // it.
            Application app = new Application();
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            //FutureHelper
            new FutureHelperProduct();

            //GMSClient
            GMSClientManager.GetInstance().StartGMSClient();

            // Blocks on the dispatcher loop until the application shuts down.
            app.Run();
        }

        private static void InitParam(string[] args)
        {
            if (args.Count() == 0)
            {
                return;
            }

            string param = args[0];
            // For example, "HappSendPort=5001,Version=1.2,ProcessId=42" sets three fields. Unknown
            // names and items without '=' are ignored.
            string[] paramArray = param.Split(',');

            foreach (string strParam in paramArray)
            {
                // The split has no limit, so in "a=b=c" only "b" is used as the value.
                string[] nameValueArray = strParam.Split('=');

                if (nameValueArray.Length > 1)
                {
                    if (nameValueArray[0] == "HappSendPort")
                    {
                        HappData.HappSendPort = nameValueArray[1];
                    }
                    else if (nameValueArray[0] == "HappRecievePort")
                    {
                        HappData.HappRecievePort = nameValueArray[1];
                    }
                    else if (nameValueArray[0] == "Version")
                    {
                        HappData.HappVersion = nameValueArray[1];
                    }
                    else if (nameValueArray[0] == "ProcessId")
                    {
                        // Convert.ToInt32 throws a FormatException for a value that is not a
                        // number.
                        HappData.HappProcessId = Convert.ToInt32(nameValueArray[1]);
                    }
                }
            }
        }

        private static void Current_DispatcherUnhandledException(Object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the application running instead of letting it
            // shut down.
            e.Handled = true;

            // Checking here, before the trace, means repeats add no trace entry.
            // SendReport(Exception) checks the same set again before sending.
            if (!HealthReport.IsRepeatException(e.Exception))
            {
                TraceIDControl.instance.AddErrorTraceAndLog(e.Exception, "FutureHelper-FinalHandler", string.Format("FinalHandler Occurs Exception：{0}", e.Exception));
                // SendReport is async void and returns at its first await, so this handler does
                // not wait for the mail to go out.
                HealthReport.SendReport(e.Exception);

                if (e.Exception != null && e.Exception.InnerException != null)
                {
                    Logger.LogError(string.Format("FinalHandler Occurs  InnerExcetion：{0}", e.Exception.InnerException));
                }
            }
            else
            {
                Logger.LogError(string.Format("FinalHandler Occurs Repeat Exception ,Message:{0}", e.Exception));
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // If ExceptionObject is not an Exception, null reaches IsRepeatException, which
                // throws on it. The outer catch then records that error instead.
                if (!HealthReport.IsRepeatException(e.ExceptionObject as Exception))
                {
                    var objException = e.ExceptionObject as Exception;
                    // IsTerminating is true when the runtime will end the process after this
                    // handler returns.
                    if (e.IsTerminating)
                    {
                        TraceIDControl.instance.AddTraceIdOneParam(TraceModuleType.HelperBreakDown, "FutureHelper-FinalHandlerFromUnUIThread", e.ExceptionObject is OutOfMemoryException ? TraceCodeType.OutMemory : TraceCodeType.Defualt);
                    }
                    else
                    {
                        TraceIDControl.instance.AddTraceIdOneParam(TraceModuleType.HelperError, "FutureHelper-FinalHandlerFromUnUIThread", e.ExceptionObject is OutOfMemoryException ? TraceCodeType.OutMemory : TraceCodeType.Defualt);
                    }

                    HealthReport.SendReport(objException);

                    // Invoke runs on the UI thread and blocks until it finishes. Without an
                    // Application, the null checks skip this step.
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        try
                        {
                        if(HappData.IsInnerUser)
                        {
                            MessageBox.Show(string.Format("System Error发生异常{0}", e.ExceptionObject as Exception));
                        }

                            Logger.LogError(string.Format("FinalHandlerFromUnUIThread Occurs Exception ,Message:{0}", e.ExceptionObject as Exception));
                        }
                        catch(Exception ex)
                        {
                            Logger.LogError(string.Format("FinalHandlerFromUnUIThread Invoke Error,Message:{0}", ex));
                        }
                    });
                }
                else
                {
                    Logger.LogError(string.Format("FinalHandlerFromUnUIThread Occurs Repeat Exception ,Message:{0}", e.ExceptionObject as Exception));
                }
            }
            catch(Exception ex)
            {
                TraceIDControl.instance.AddErrorTraceAndLog(ex, "FutureHelper-FinalHandlerFromUnUIThread", "FinalHandlerFromUnUIThread Catch Exception ,Message:" + ex.ToString());
            }
        }


        /// <summary>
        /// task线程的异常处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                if (e.Exception != null)
                {
                    // Each inner exception is traced and reported separately. SocketExceptions are
                    // skipped entirely.
                    foreach (Exception innerException in e.Exception.InnerExceptions)
                    {
                        if (innerException is System.Net.Sockets.SocketException)
                        {

                        }
                        else
                        {
                            TraceIDControl.instance.AddErrorTraceAndLog(innerException, "FutureHelper-TaskExceptionHandler", "来自：" + innerException.Source + Environment.NewLine + "异常内容：" + innerException.Message + " 堆栈:" + innerException.StackTrace);
                            HealthReport.SendReport(innerException);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.LogFatal("FutureHelper-TaskExceptionHandler Exception:" + ex.ToString());
            }
            finally
            {
                // Running this in finally marks the exception observed even if reporting throws.
                e.SetObserved();
            }
        }
    }
}
