using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using Privotec.Sdk.IntelligenceTrade;
using Privotec.Util;
using Privotec.Util.IPC;
using Xunit;

namespace Tests.IntelligenceTrade
{
    /// <summary>
    /// The intelligent-trade host's channel to Product.IntelligenceTrade (IntelliTradeIPC over the IPC channel): this
    /// test is the host, the parent of IntelliTradeProcess, which registers Product.IntelligenceTrade's IntelliTradeInterop
    /// as Product.IntelligenceTrade does at start (Product.IntelligenceTrade's WPF application cannot load under Mono).
    /// </summary>
    public class HostChannelTests
    {
        private class Answer
        {
            public string Id { get; set; }
            public string AccountId { get; set; }
            public string Code { get; set; }
            public string Msg { get; set; }
        }

        /// <summary>
        /// A broker account logged in at the host's request (through Flight.Product's TradeLoginManager to the
        /// CTP front of the company list) and logged out again: its caller is gone, so a second
        /// login with a wrong password is no longer answered as "already logged in" but refused. The
        /// account's drop is told to the host (NotifyAccount).
        /// </summary>
        [Fact]
        public void TheHostLogsAnAccountInAndOut()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IntelliTradeProcess.exe");
            var onMono = Type.GetType("Mono.Runtime") != null;
            using (var child = Process.Start(new ProcessStartInfo
            {
                FileName = onMono ? "mono" : exe,
                Arguments = onMono ? $"\"{exe}\"" : "",
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            }))
            {
                try
                {
                    Assert.Equal("ready", child.StandardOutput.ReadLine());
                    var self = Process.GetCurrentProcess().Id;
                    var answers = new BlockingCollection<string>();
                    var notices = new BlockingCollection<string>();
                    // Messages are handled on the thread pool, so they may arrive here in any order.
                    SharedMemoryIPCChannel.CreateReceiver(child.Id, self, msg =>
                    {
                        var text = Encoding.UTF8.GetString(msg.Body.Array, msg.Body.Offset, msg.Body.Count);
                        if (msg.Header.DataType == (int)IPCDataType.IntelliTrade)
                            (text.StartsWith("NotifyAccount\n") ? notices : answers).Add(text);
                        return Task.CompletedTask;
                    });
                    SharedMemoryIPCChannel.CreateSender(self, child.Id);

                    Send(child.Id, "LoginAccount", new LoginArg { Id = "r1", AccountId = "8001", CompanyId = "C1", CounterId = 1, Password = "111111" });
                    var login = Read(answers);
                    Assert.Equal(("r1", "8001", "0"), (login.Id, login.AccountId, login.Code));

                    Send(child.Id, "LogoutAccount", new LogOutArg { Id = "r2", AccountId = "8001", CompanyId = "C1", CounterId = 1 });
                    Assert.Equal("8001", Read(notices, "NotifyAccount").AccountId);
                    Assert.Equal("0", Read(answers).Code);

                    Send(child.Id, "LoginAccount", new LoginArg { Id = "r3", AccountId = "8001", CompanyId = "C1", CounterId = 1, Password = "wrong" });
                    var again = Read(answers);
                    Assert.Equal(("r3", "-1"), (again.Id, again.Code));
                }
                finally
                {
                    child.StandardInput.Close();
                    if (!child.WaitForExit(5000))
                        child.Kill();
                }
            }
        }

        private static void Send(int pid, string name, object arg)
        {
            SharedMemoryIPCChannel.IPCPost(new IPCDataRequest
            {
                DstID = pid,
                DataType = IPCDataType.IntelliTrade,
                RequestID = Interlocked.Increment(ref IPCMessageDispatcher.RequestID),
                Content = Encoding.UTF8.GetBytes(name + "\n" + JsonParser.Instanse.Serialize(arg)),
            });
        }

        private static Answer Read(BlockingCollection<string> answers, string name = "RspNotifyAccount")
        {
            Assert.True(answers.TryTake(out var text, 30000), "no answer from 012's end");
            var split = text.IndexOf('\n');
            Assert.Equal(name, text.Substring(0, split));
            return JsonParser.Instanse.DeserializeToStr<Answer>(text.Substring(split + 1));
        }
    }
}
