/*
 * Reports basic machine facts: the OS version and full name through one lazily created
 * ComputerInfo that both OS methods share, and the first network interface's MAC address from an
 * interface list fetched once and cached. It also percent-encodes the non-ASCII characters of a
 * string as UTF-8 bytes. The two OS methods catch any exception and return a fixed fallback string
 * instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic.Devices;

namespace Privotec.WelnoLio
{
    using System.Net.NetworkInformation;

    public class GetInfoHelper
    {
        #region 需要持久化

        /// <summary>
        /// Filled on the first GetMacAddress call and reused afterwards, so interfaces added or
        /// removed later are not seen; this cache is separate from SystemInfoHelper's.
        /// </summary>
        private static NetworkInterface[] CurrentNetworkInterfaces { get; set; } //缓存当前设备的所有接口
        #endregion

        private static ComputerInfo _computerInfo;

        public static string GetWindowsVersion()
        {
            try
            {
                if (_computerInfo == null)
                {
                    _computerInfo = new ComputerInfo();
                }
                return _computerInfo.OSVersion;
            }
            catch
            {
                return "UnKnown";
            }
        }

        public static string GetSystemName()
        {
            try
            {
                if (_computerInfo == null)
                {
                    _computerInfo = new ComputerInfo();
                }
                return _computerInfo.OSFullName;
            }
            catch
            {
                return "Window";
            }
        }

        public static string GetMacAddress()
        {
            if (CurrentNetworkInterfaces == null)
            {
                CurrentNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            NetworkInterface[] networkInterfaces = CurrentNetworkInterfaces;

            string macAddress = string.Empty;
            // Only the first interface in the list is used; with no interfaces the string stays
            // empty and the method returns an empty string.
            if (networkInterfaces.Length > 0)
            {
                var networkInterface = networkInterfaces[0];
                var ipProperties = networkInterface.GetIPProperties();
                macAddress = networkInterface.GetPhysicalAddress().ToString();
            }
            List<string> mactooutput = new List<string>();
            // PhysicalAddress.ToString gives uppercase hex with no separators, so character pairs
            // are joined with dashes: 001122AABBCC becomes 00-11-22-AA-BB-CC.
            for (int i = 0; i < macAddress.Length; i += 2)
            {
                mactooutput.Add(string.Format("{0}{1}", macAddress[i], macAddress[i + 1]));
            }

            return string.Join("-", mactooutput);
        }
        
        /// <summary>
        /// 将字符串转换成UTF-8的方法
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ConvertToUtf8(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }

            char[] hex = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            Encoding Encode = Encoding.UTF8;
            StringBuilder Result = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                string Value = str.Substring(i, 1);
                byte[] bytes = Encode.GetBytes(Value);


                // A one-byte UTF-8 result means an ASCII character, which is copied as is; a
                // longer result is written as %XX per byte, so é (bytes C3 A9) becomes %C3%A9.
                if (bytes.Length == 1)
                {
                    Result.Append(Value);
                    continue;
                }
                else
                {
                    for (int j = 0; j < bytes.Length; j++)
                    {
                        // The high nibble and then the low nibble index the table, giving two
                        // uppercase hex digits per byte.
                        Result.Append("%" + hex[(bytes[j] >> 4)] + hex[(bytes[j] & 15)]);
                    }
                }
            }
            return Result.ToString();
        }
    }
}
