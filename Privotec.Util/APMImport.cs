using System;
using System.Threading;
using System.Windows;

namespace Privotec.Util
{
    /// <summary>
    /// APM 监控: who is signed in, when the program started, and whether the UI thread hangs.
    /// Every record goes to the APM log file.
    /// </summary>
    public static class APMImport
    {
        /// <summary>
        /// A UI thread that has not answered for this long is reported as hung.
        /// </summary>
        private const int HungMilliseconds = 5000;

        private static Timer _hungTimer;

        private static int _pending;

        private static string UserId = string.Empty;

        private static string UserName = string.Empty;

        private static string Account = string.Empty;

        /// <summary>
        /// 记录当前用户, called again once the login token gives the full identity.
        /// </summary>
        public static void APMInit(string userId, string userName, string account)
        {
            UserId = userId ?? string.Empty;
            UserName = userName ?? string.Empty;
            Account = account ?? string.Empty;
            Logs.LogManager.GetLogger("APM").Information("APMInit {UserId} {UserName} {Account}", UserId, UserName, Account);
        }

        /// <summary>
        /// 启动监控: records the program start with its version.
        /// </summary>
        public static void InitMonitor()
        {
            Logs.LogManager.GetLogger("APM").Information("Start {Version} {Machine}", ApplicationHelper.GetExeVersion(), Environment.MachineName);
        }

        /// <summary>
        /// 卡顿监控: every HungMilliseconds a ping is queued on the application's UI thread; a
        /// ping still queued at the next check is recorded as a hang.
        /// </summary>
        public static void StartHungMonitor()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || _hungTimer != null)
            {
                return;
            }
            _hungTimer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _pending, 1) == 1)
                {
                    Logs.LogManager.GetLogger("APM").Warning("UIHung {Milliseconds}ms {UserId}", HungMilliseconds, UserId);
                    return;
                }
                dispatcher.BeginInvoke(new Action(() => Interlocked.Exchange(ref _pending, 0)));
            }, null, HungMilliseconds, HungMilliseconds);
        }

        /// <summary>
        /// 停止监控 at exit.
        /// </summary>
        public static void ApmStop()
        {
            _hungTimer?.Dispose();
            _hungTimer = null;
            Logs.LogManager.GetLogger("APM").Information("Stop {UserId}", UserId);
        }
    }
}
