/*
 * Formats the hardware address of the first listed network interface as dash-separated hex pairs,
 * such as 00-15-5D-01-02-03, or returns an empty string when no interface exists. The interface
 * list is read once and cached in a public static property that callers may also set. HealthReport
 * uses the result as its fallback report id.
 */
using System.Net.NetworkInformation;
using System.Collections.Generic;

namespace Privotec.WelnoLio
{
    public class SystemInfoHelper
    {

        public static NetworkInterface[] CurrentNetworkInterfaces
        {
            get;
            set;
        }

        public static string GetMacAddress()
        {
            if (CurrentNetworkInterfaces == null)
            {
                //获取本地计算机上网络接口的对象
                CurrentNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            NetworkInterface[] interfaceList = CurrentNetworkInterfaces;
            string mac = string.Empty;
            if (interfaceList.Length > 0)
            {
                mac = interfaceList[0].GetPhysicalAddress().ToString();
            }
            List<string> macParts = new List<string>();
            for (int i = 0; i < mac.Length; i += 2)
            {
                macParts.Add($"{mac[i]}{mac[i + 1]}");
            }
            return string.Join("-", macParts);
        }
    }
}
