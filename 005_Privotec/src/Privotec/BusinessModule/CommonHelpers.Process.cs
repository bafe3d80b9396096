using System.Runtime.InteropServices;
using System.Text;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The part of CommonHelpers the commit does not hold: a process's program path read through
    /// QueryFullProcessImageName (Windows Vista and later), which also works for processes of
    /// another bitness.
    /// </summary>
    public partial class CommonHelpers
    {
        private const int ProcessQueryLimitedInformation = 0x1000;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(int access, bool inherit, int processId);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool QueryFullProcessImageName(IntPtr process, int flags, StringBuilder path, ref int size);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        private static string GetExcuteablePathAboveVista(int processId)
        {
            IntPtr handle = OpenProcess(ProcessQueryLimitedInformation, false, processId);
            if (handle == IntPtr.Zero) return string.Empty;
            try
            {
                var path = new StringBuilder(1024);
                int size = path.Capacity;
                return QueryFullProcessImageName(handle, 0, path, ref size) ? path.ToString() : string.Empty;
            }
            finally
            {
                CloseHandle(handle);
            }
        }
    }
}
