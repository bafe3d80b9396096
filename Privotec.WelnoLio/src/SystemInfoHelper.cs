/*
 * Returns the first network interface's MAC address as dash-separated hex pairs, caching the
 * interface list in a public property that callers can also set.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;


namespace Privotec.WelnoLio
{
    /// <summary>
    /// 获取基础设备信息的类 如Mac地址
    /// </summary>
    public class SystemInfoHelper
    {
        /// <summary>
        /// Fetched on first use and kept; assigning it replaces what GetMacAddress reads, and
        /// assigning an empty array makes GetMacAddress return an empty string.
        /// </summary>
        public static NetworkInterface[] CurrentNetworkInterfaces { get; set; } //缓存当前设备的所有接口


        /// <summary>
        /// 获取当前计算机第一个网络接口的Mac地址
        /// </summary>
        public static string GetMacAddress()
        {
            if (CurrentNetworkInterfaces == null)
            {
                CurrentNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            }

            string macAddress = string.Empty;
            if (CurrentNetworkInterfaces.Length > 0)
            {
                macAddress = CurrentNetworkInterfaces[0].GetPhysicalAddress().ToString();
            }

            List<string> mactooutput = new List<string>();
            for (int i = 0; i < macAddress.Length; i += 2)
            {
                mactooutput.Add(string.Format("{0}{1}", macAddress[i], macAddress[i + 1]));
            }

            return string.Join("-", mactooutput);
        }
    }
}
