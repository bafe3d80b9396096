/*
 * Certificate record laid out in field order for marshalling to native code. Each string is an
 * inline buffer of fixed size (50, 30, 100 and 1024), so a longer value does not fit whole.
 */
using System.Runtime.InteropServices;

namespace Flight.TradeCore
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct SMCertInfo_s
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string CertID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string UserID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string DeviceID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string CertInfo;

        public int IsCurrent;
    }
}
