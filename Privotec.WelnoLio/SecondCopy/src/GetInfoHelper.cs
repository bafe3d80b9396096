/*
 * Reads basic host facts for reports: the OS version as a number string or as full text, with a
 * fixed fallback literal when reading fails; a dash-separated hardware address of the first
 * network interface; and a percent-encoding of non-ASCII text. The interface list is fetched on
 * the first GetMacAddress call and cached in a private static property that later calls reuse.
 */
using System;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Text;
using Privotec.WelnoLio;

namespace Privotec.WelnoLio
{
    public class GetInfoHelper
    {
        private static NetworkInterface[] CurrentNetworkInterfaces
        {
            get;
            set;
        }
        public static string GetWindowsVersion()
        {
            try
            {
                // Version.ToString() gives the four-part Major.Minor.Build.Revision form; any
                // exception returns the fixed literal below instead.
                return Environment.OSVersion.Version.ToString();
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
                return Environment.OSVersion.VersionString;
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
            NetworkInterface[] interfaceList = CurrentNetworkInterfaces;
            string mac = string.Empty;
            // Only the first interface the system lists is used. With no interfaces, mac stays
            // empty, the loop below never runs and the method returns an empty string.
            if (interfaceList.Length > 0)
            {
                var nic = interfaceList[0];
                // The returned IP properties are not kept; only the physical address below feeds
                // the result.
                nic.GetIPProperties();
                mac = nic.GetPhysicalAddress().ToString();
            }
            List<string> macParts = new List<string>();
            // PhysicalAddress.ToString() is bare uppercase hex, so pairing characters turns
            // "00155D010203" into "00-15-5D-01-02-03".
            for (int i = 0; i < mac.Length; i += 2)
            {
                macParts.Add($"{mac[i]}{mac[i + 1]}");
            }
            return string.Join("-", macParts);
        }
        public static string ConvertToUtf8(string str)
        {
            if (string.IsNullOrEmpty(str))
                return string.Empty;
            var digit = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            // 指定编码
            var encoding = System.Text.Encoding.UTF8;
            var sb = new StringBuilder();
            // 循环字符
            for (int i = 0; i < str.Length; i++)
            {
                // 取出字符
                var character = str.Substring(i, 1);
                // UTF8 编码
                var bytes = encoding.GetBytes(character);
                // A one-byte UTF-8 result means ASCII, which passes through unchanged, including
                // space, '&' and '%'. Longer results become %XX per byte: 'é' is C3 A9, giving
                // "%C3%A9". Each byte's high nibble (0xC3 >> 4 = 12 → 'C') and low nibble (0xC3 &
                // 0xF = 3) index the digit table.
                if (bytes.Length == 1) // 没有转换
                    sb.Append(character);
                else
                {
                    // 字符自检
                    for (int j = 0; j < bytes.Length; j++)
                    {
                        // 转换为 HEX
                        sb.Append("%" + digit[(bytes[j] >> 4)] + digit[bytes[j] & 0xf]);
                    }
                }
            }
            return sb.ToString();
        }
    }
}
