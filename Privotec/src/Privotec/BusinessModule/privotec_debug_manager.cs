/*
 * Runs hidden diagnostic commands from typed strings. The shared manager registers numeric-code
 * commands by their IDebugCommand code, and one keyword command by a fixed string.
 * TryExcuteCommand looks up the input and calls Excute with a silent flag that can suppress the
 * result tip. Commands that touch WPF windows post their work to the application dispatcher.
 * Commands that write a file report its path through ShowTip.
 */
using Privotec.Core;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Privotec.BusinessModule
{

    /// <summary>
    /// Holds the keyword that TryExcuteCommand matches exactly against its string-command table.
    /// </summary>
    public sealed class PrivotecDebugString
    {
        public static string PrivotecUI { get; } = "HEVOUI";
    }

    public class DebugTimeIndex : IDebugCommand
    {
        public void Excute(bool silent= false)
        {
            // The session data is collected and written on a pool thread. Only the tip is
            // marshalled back to the UI thread.
            Task.Run(() =>
            {
                try
                {
                    var result = Jalsavan.Sdk.TimeZoneMarketInfoService.instance.GetAllSessionData();
                    string result_str = string.Empty;
                    foreach (var item in result)
                    {
                        // Each entry adds one "Code … TimeZone …" line ending in CRLF.
                        result_str += $"Code:{item.Key.ToString()} TimeZone:{item.Value} \r\n";
                    }

                    var tempPath = Environment.GetEnvironmentVariable("TEMP");
                    // Tick-stamped names give each run a separate file in the TEMP directory.
                    string FileName = Path.Combine(tempPath, $"timezone_{DateTime.Now.Ticks}.txt");
                    File.WriteAllText(FileName, result_str);
                    if (!silent)
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                        {
                            PrivotecDebugerManager.Current.ShowTip("路径" + FileName);
                        }));
                    }


                }
                catch (Exception)
                {
                    // Failures show a tip even when silent is true.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PrivotecDebugerManager.Current.ShowTip("获取失败时间轴信息失败");
                    }));
                }
            });
        }

        /// <summary>
        /// The explicit implementation makes code visible only through IDebugCommand, which is how
        /// RegistorCommand keys the command.
        /// </summary>
        PrivotecDebugCode IDebugCommand.code { get; } = PrivotecDebugCode.TimeIndex;
    }

    public class MonitorCommand : IDebugCommand
    {
        public void Excute(bool silent)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                RuntimeMonitor.Current.OpenMonitorWindow();
            }));
        }

        PrivotecDebugCode IDebugCommand.code { get; } = PrivotecDebugCode.OpenMonitor;
    }

    public class PassPortCommand : IDebugCommand
    {
        public void Excute(bool silent)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                string pass = Jalsavan.Sdk.NewProtocol.DataCenter.UserToken.AuthPassport.PassportValueString;
                var tempPath = Environment.GetEnvironmentVariable("TEMP");
                string FileName = Path.Combine(tempPath, $"PassPort_{DateTime.Now.Ticks}.txt");
                File.WriteAllText(FileName, pass);
                if (!silent)
                {
                    PrivotecDebugerManager.Current.ShowTip("路径" + FileName,FileName);
                }
            }));
        }

        PrivotecDebugCode IDebugCommand.code { get; } = PrivotecDebugCode.PassPort;
    }

    public class PrivotecDebugerManager
    {
        /// <summary>
        /// Commands are registered once, in the private constructor that runs when Current is first
        /// created.
        /// </summary>
        public static PrivotecDebugerManager Current { set; get; } = new PrivotecDebugerManager();

        /// <summary>
        /// commands is keyed by the int value of each command's code. Strcommands is keyed by an
        /// exact keyword.
        /// </summary>
        Dictionary<int, IDebugCommand> commands = new Dictionary<int, IDebugCommand>();
        Dictionary<string, IDebugCommand> Strcommands = new Dictionary<string, IDebugCommand>();
        private PrivotecDebugerManager()
        {
            RegistorCommand(new DebugTimeIndex());
            RegistorCommand(new MonitorCommand());
            RegistorCommand(new PassPortCommand());
            RegistorStrCommand();
        }

        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        extern static IntPtr ShellExecute(
            IntPtr hwnd,
            string IpOperation,
            string IpFile,
            string IpParameters,
            string IpDirectory,
            int showcommand);

        public void ShowTip(string Message)
        {
            ShowTip(Message, string.Empty);
        }

        /// <summary>
        /// A non-empty path makes the left button visible and passes the path to ShellExecute
        /// before the dialog is built.
        /// </summary>
        public void ShowTip(string Message, string path)
        {
            var s = new NotifyBox() { Mode = NotifyType.OK };
            s.MessageContent.Text = Message;
            s.MessageContent.Width = 280;
            s.MessageTitle.Content = "调试";
            s.MessageTitle.HorizontalContentAlignment = HorizontalAlignment.Center;
            s.MessageTitle.SetForegroundKey(BrushKeys.C2);
            s.LeftButton.Visibility = Visibility.Collapsed;
            s.RightButton.Content = "知道了";
            s.ImageLabel.Visibility = Visibility.Collapsed;
            if (!string.IsNullOrEmpty(path))
            {
                s.LeftButton.Visibility = Visibility.Visible;
                s.LeftButton.Content = "打开";
                ShellExecute(IntPtr.Zero, "open", path, null, null, 5);
            }
         
            // The dialog is shown modally and owned by the main window, so the calling thread
            // waits here until it closes.
            var w = s.MakeNotifyWindow( s, 322, 170, WindowStartupLocation.CenterScreen, Application.Current.MainWindow, "提示");
            if (w.ShowDialog().Value)
            {
                w.Close();
            }



        }
        private void RegistorCommand(IDebugCommand command)
        {
            // Assigning through the indexer means a second command with the same code replaces the
            // first instead of throwing.
            commands[(int)command.code] = command;
        }

        public bool TryExcuteCommand(string command_str)
        {
            return TryExcuteCommand(command_str, false);
        }

        /// <summary>
        /// A null command_str throws from Contains. Numeric form: every occurrence of the marker is
        /// removed and the remainder must parse as an int of a registered code. For example, the
        /// marker followed by "12" yields 12, which must be a key in commands. Any other string
        /// must equal a keyword exactly.
        /// </summary>
        public bool TryExcuteCommand(string command_str, bool silent)
        {
            if (command_str.Contains("HEVODEBUGCODE"))
            {
                // Text that fails to parse, or an unknown code, falls through and returns false.
                if (int.TryParse(command_str.Replace("HEVODEBUGCODE", ""), out int result) && commands.ContainsKey(result))
                {
                    commands[result].Excute(silent);
                    return true;
                }
            }
            else
            {
                if (Strcommands.TryGetValue(command_str, out var Strcommand))
                {
                    Strcommand.Excute(silent);
                }
            }

            return false;
        }

        public void RegistorStrCommand()
        {
            Strcommands[PrivotecDebugString.PrivotecUI] = new PrivotecUICommand();
        }

        public class PrivotecUICommand : IDebugCommand
        {

            public void Excute(bool silent=true)
            {
                // The second BeginInvoke queues another dispatcher operation, so the UI tool
                // window opens only after work queued ahead of it has run.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RuntimeMonitor.Current.OpenUIToolWindow();
                    }));
                }));
            }

            PrivotecDebugCode IDebugCommand.code { get; }
        }
    }



}
