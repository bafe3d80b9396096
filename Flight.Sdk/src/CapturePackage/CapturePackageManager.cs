/*
 * Hands out process-wide integer ids from a static counter that is incremented atomically; the
 * first call returns 1.
 */
using System.Threading;

namespace Flight.Sdk.CapturePackage
{
    /// <summary>
    /// 抓包管理
    /// </summary>
    public class CapturePackageManager
    {
        private static int _id;
        public static int GetUniqueId()
        {
            return Interlocked.Increment(ref _id);
        }
    }
}
