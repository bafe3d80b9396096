using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The other half of CommonHelpers: the executable path of another process on Vista and later,
    /// read with the limited query right so processes of other users can be read too.
    /// </summary>
    public partial class CommonHelpers
    {
        private const uint ProcessQueryLimitedInformation = 0x1000;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(uint access, bool inheritHandle, int processId);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool QueryFullProcessImageName(IntPtr process, uint flags, StringBuilder exeName, ref uint size);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>The full path of the executable of process <paramref name="processId"/>; empty when it cannot be read.</summary>
        public static string GetExcuteablePathAboveVista(int processId)
        {
            IntPtr handle = OpenProcess(ProcessQueryLimitedInformation, false, processId);
            if (handle == IntPtr.Zero)
                return string.Empty;
            try
            {
                var buffer = new StringBuilder(1024);
                uint size = (uint)buffer.Capacity;
                return QueryFullProcessImageName(handle, 0, buffer, ref size) ? buffer.ToString() : string.Empty;
            }
            finally
            {
                CloseHandle(handle);
            }
        }
    }
}
