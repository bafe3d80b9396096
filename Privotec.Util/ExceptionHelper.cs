using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Privotec.Util
{
    /// <summary>
    /// 全局异常处理: the last handlers for exceptions nothing else caught. Each one is logged
    /// fatal and recorded in APM.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// UI thread: the exception is logged and marked handled, so the program keeps running.
        /// </summary>
        public static void FinalHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            APMLogger.AddQuoteExceptionAndLocal(e.Exception, "ExceptionHelper.FinalHandler");
            LogHelper.Quote.LogFatal("FinalHandler: " + e.Exception);
            e.Handled = true;
        }

        /// <summary>
        /// Other threads: the runtime ends the process after this returns when IsTerminating.
        /// </summary>
        public static void FinalHandlerFromUnUIThread(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception ?? new Exception(e.ExceptionObject?.ToString());
            APMLogger.AddQuoteExceptionAndLocal(ex, "ExceptionHelper.FinalHandlerFromUnUIThread", $"IsTerminating={e.IsTerminating}");
            LogHelper.Quote.LogFatal("FinalHandlerFromUnUIThread: " + ex);
        }

        /// <summary>
        /// Faulted tasks nobody awaited: logged and marked observed.
        /// </summary>
        public static void TaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs e)
        {
            APMLogger.AddQuoteExceptionAndLocal(e.Exception, "ExceptionHelper.TaskExceptionHandler");
            e.SetObserved();
        }
    }
}
