using System.Linq;
using System.Net.NetworkInformation;

namespace Privotec.Util
{
    /// <summary>
    /// Facts about the machine reported to brokers at login.
    /// </summary>
    public static class HardWareHelper
    {
        private const string DefaultMac = "00-00-00-00-00-00";

        /// <summary>
        /// MAC of the first working network card that is not loopback or a tunnel, as
        /// "AA-BB-CC-DD-EE-FF"; all zeros when there is none.
        /// </summary>
        public static string GetOnlineMacAddress()
        {
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up
                        && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                    .FirstOrDefault(bytes => bytes.Length == 6);
                if (nic == null)
                {
                    return DefaultMac;
                }
                return string.Join("-", nic.Select(b => b.ToString("X2")));
            }
            catch (NetworkInformationException)
            {
                return DefaultMac;
            }
        }
    }
}
