using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Privotec.Util;

namespace Privotec.Sdk.GmsHdp
{
    /// <summary>
    /// The data process's side of the GMS push service: the push client runs in the helper process
    /// (Privotec.WelnoLio.exe beside the program), which StartGMSClient starts with the two ports it
    /// talks to the terminal on and this process's id, as the helper expects
    /// (<c>HappSendPort=..,HappRecievePort=..,Version=..,ProcessId=..</c>); StartGMSConnection marks
    /// the connection asked for. Without the helper's exe nothing is started.
    /// </summary>
    public class GMSClientManager
    {
        private static readonly GMSClientManager _instance = new GMSClientManager();

        public static GMSClientManager GetInstance() => _instance;

        public const string HelperExeName = "Privotec.WelnoLio.exe";

        public Process HelperProcess { get; private set; }

        public int HappSendPort { get; private set; }

        public int HappRecievePort { get; private set; }

        public bool IsConnectionStarted { get; private set; }

        public void StartGMSClient()
        {
            if (HelperProcess != null && !HelperProcess.HasExited)
                return;
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelperExeName);
            if (!File.Exists(exe))
            {
                LogHelper.Quote.LogInfo("GMSClientManager: no " + HelperExeName + " beside the program, GMS push not started");
                return;
            }
            HappSendPort = FreePort();
            HappRecievePort = FreePort();
            string args = $"HappSendPort={HappSendPort},HappRecievePort={HappRecievePort},Version={ApplicationHelper.GetExeVersion()},ProcessId={Process.GetCurrentProcess().Id}";
            HelperProcess = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false });
        }

        public void StartGMSConnection()
        {
            IsConnectionStarted = HelperProcess != null && !HelperProcess.HasExited;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
