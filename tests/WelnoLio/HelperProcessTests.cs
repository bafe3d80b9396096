/*
 * Runs each helper-process job as a static method through HelperProcessFixture.Run, so the job
 * executes in the helper's own domain. Terminal.Send plays terminal messages into the helper.
 * Terminal.Until polls a condition until it holds or fails with the given text. Terminal.WaitFor
 * waits for a helper message of a given type whose body contains the given text. The jobs share
 * that domain's static state, such as HappData and the GMSClientManager singleton. For this reason
 * each job uses its own user IDs and tokens (u2, tok-3, u5, u7), and compares request and log
 * counts with values read before it starts instead of with absolute numbers. The HttpClientManager
 * test is the only one that runs directly in the test domain.
 */
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MessageCenter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Privotec.MqApi;
using Privotec.WelnoLio;
using Xunit;

namespace Tests.WelnoLio
{
    /// <summary>
    /// The helper process's jobs, each through its own classes with the terminal played over NetMQ.
    /// </summary>
    public class HelperProcessTests : IClassFixture<HelperProcessFixture>
    {
        private readonly HelperProcessFixture _helper;

        /// <summary>
        /// xUnit passes one fixture instance to every test in the class, so all jobs run in the
        /// same helper domain.
        /// </summary>
        public HelperProcessTests(HelperProcessFixture helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// Functions of the native GMSClientSDK library, called from the job. GmsJob expects
        /// ServerPush to return 0, and reads RequestCount before and after a step to compare the
        /// difference.
        /// </summary>
        [DllImport("GMSClientSDK")]
        private static extern int GMSStub_ServerPush(string body);

        [DllImport("GMSClientSDK")]
        private static extern int GMSStub_RequestCount(int requestType);

        [Fact]
        public void Start_TakesTheTerminalArgumentAndStartsLoggerAndGms() => _helper.Run(StartJob);

        private static void StartJob()
        {
            // The argument must hold both ports, the version and the process ID, in exactly this
            // order and separated by commas.
            Assert.Equal(Terminal.Argument, $"HappSendPort={HappData.HappSendPort},HappRecievePort={HappData.HappRecievePort},Version={HappData.HappVersion},ProcessId={HappData.HappProcessId}");
            Assert.Contains("GMS ClientSDK Init Success!", Terminal.HelperLog());
            // The file is looked for beside the entry assembly, which the fixture makes the
            // helper's exe.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "workspace", "GMSConfig.json")));
        }

        [Fact]
        public void NetMq_TerminalMessagesReachTheirHandlersAndHelperMessagesReachTheTerminal() => _helper.Run(NetMqJob);

        private static void NetMqJob()
        {
            // The UserIDName body is "id,name". The condition below expects it split at the comma
            // into HappData and also copied into GMSClientManager's UserID.
            Terminal.Send(HelperMsgType.UserIDName, "u2,User Two");
            Terminal.Send(HelperMsgType.UserTock, "tok-2");
            Terminal.Send(HelperMsgType.QuoteWindowCount, "3");
            // All five values are polled in one condition, because the three messages are handled
            // asynchronously and in no guaranteed order.
            Terminal.Until(() => HappData.UserId == "u2" && HappData.UserName == "User Two" && GMSClientManager.GetInstance().UserID == "u2"
                && HappData.UserTocken == "tok-2" && HappData.QuoteWindowCount == 3, "the terminal's messages did not reach their handlers");

            // Checks the other direction: a HelperMsgSpaceTip sent through NetMqCenter must reach
            // the terminal as DriveSpaceTip with the same body.
            NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.HelperMsgSpaceTip, "C盘空间不足100M"));
            Terminal.WaitFor(HelperMsgType.DriveSpaceTip, "C盘空间不足100M");
        }

        [Fact]
        public void MessageCentre_VerifiesSubscribesForwardsPushesAndSwitchesServer() => _helper.Run(MessageCentreJob);

        private static void MessageCentreJob()
        {
            // Starts two loopback message-centre servers on their own ports. The using blocks
            // dispose both even when an assertion fails.
            using (var main = new MessageCenterServer())
            using (var other = new MessageCenterServer())
            {
                // The token is set before the server list is sent, because the main server must
                // receive it at login.
                Terminal.Send(HelperMsgType.UserTock, "tok-3");
                Terminal.Until(() => HappData.UserTocken == "tok-3", "no token");
                var servers = new MessageServers();
                servers.servers.Add(new ServerInfo { Ip = "127.0.0.1", Port = main.Port.ToString() });
                // The second server is marked IsTestServer, and the helper is expected to connect
                // to main first.
                servers.servers.Add(new ServerInfo { Ip = "127.0.0.1", Port = other.Port.ToString(), IsTestServer = true });
                Terminal.Send(HelperMsgType.StartConnectMessage, JsonConvert.SerializeObject(servers));

                Terminal.WaitFor(HelperMsgType.CurrentMessageServer, main.Port.ToString());
                Terminal.Until(() => main.Tokens.Contains("tok-3"), "the token did not reach the message centre");
                Terminal.WaitFor(HelperMsgType.NotificationVerify, "True");
                // The subscription shows up as a login command carrying appid=43 among the
                // commands the server receives.
                Terminal.Until(() => main.Commands.Any(c => c.Contains("action=login\nappid=43")), "no subscription");

                // A push with aid 4001 and push id p3 must reach the terminal as
                // MessageBodyReplay. The helper must then acknowledge it to the server with a
                // pushmsgs receipt for p3.
                main.Push("4001", "p3", "{\"title\":\"notice-3\"}");
                var message = JsonConvert.DeserializeObject<MessageData>(Terminal.WaitFor(HelperMsgType.MessageBodyReplay, "notice-3").MsgBody);
                Assert.Equal("4001", message.Aid);
                Assert.Equal("p3", message.Pushid);
                Terminal.Until(() => main.Commands.Any(c => c.EndsWith("action=pushmsgs\npushids=p3\n")), "no receipt for the push");

                // When the terminal replies with the push ID, the helper must send
                // updatecheckstatus for that ID.
                Terminal.Send(HelperMsgType.MessageCheckReply, "p3");
                Terminal.Until(() => main.Commands.Any(c => c.EndsWith("action=updatecheckstatus\npushids=p3")), "no check reply");

                // Switching servers must log out of the old server, open a session with the same
                // token on the new one, and report the new port to the terminal.
                Terminal.Send(HelperMsgType.SwitchMessageServer, JsonConvert.SerializeObject(new ServerInfo { Ip = "127.0.0.1", Port = other.Port.ToString() }));
                Terminal.Until(() => main.Commands.Any(c => c.EndsWith("action=logout")), "no logout from the old server");
                Terminal.Until(() => other.Tokens.Contains("tok-3") && other.Commands.Any(c => c.Contains("action=login")), "no session on the new server");
                Terminal.WaitFor(HelperMsgType.CurrentMessageServer, other.Port.ToString());
            }
        }

        [Fact]
        public void LogCollection_ZipsTheLogsAndUploadsThemToThePushedUrls() => _helper.Run(LogCollectionJob);

        private static void LogCollectionJob()
        {
            // The log directory is keyed by the helper's version. It is deleted in the finally
            // block even when an assertion fails.
            var logDir = Path.GetTempPath() + @"Privotec\PrivotecFuturePro\" + HappData.HappVersion;
            Directory.CreateDirectory(logDir);
            File.WriteAllText(Path.Combine(logDir, "同花顺期货通_1.log"), "terminal log");
            File.WriteAllText(Path.Combine(logDir, "期货通Helper_1.log"), "helper log");
            // The listener answers exactly two requests, the reply and then the upload. The
            // requests list is written by the server task and read only after server.Wait, which
            // orders these accesses.
            var port = Terminal.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var requests = new List<(string Url, string Cookie, byte[] Body)>();
            var server = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    requests.Add((context.Request.Url.ToString(), context.Request.Headers["Cookie"], body.ToArray()));
                    context.Response.Close(Encoding.UTF8.GetBytes("ok"), false);
                }
            });
            try
            {
                // Only the public exponent and modulus are pushed, as hex without dashes. For
                // example, exponent bytes {1,0,1} become "01-00-01", and then "010001".
                using (var rsa = new RSACryptoServiceProvider(1024))
                {
                    var key = rsa.ExportParameters(false);
                    var push = new JObject
                    {
                        ["pushEntryId"] = "e4",
                        ["url"] = $"http://127.0.0.1:{port}/reply",
                        ["taskInfo"] = new JObject
                        {
                            ["rsaExp"] = BitConverter.ToString(key.Exponent).Replace("-", ""),
                            ["rsaMod"] = BitConverter.ToString(key.Modulus).Replace("-", ""),
                            ["uploadUrl"] = $"http://127.0.0.1:{port}/upload",
                            ["targetFile"] = new JArray(new JObject { ["filePath"] = "同花顺期货通" }),
                        },
                    };

                    // LogHandleAsync returns a task of bool, and .Result blocks until it
                    // completes.
                    Assert.True(LogNotification.LogHandleAsync(push, "u4").Result);
                    Assert.True(server.Wait(Terminal.Timeout), "the uploads did not arrive");

                    // The reply request carries the pushEntryId as a query string. The upload
                    // comes second.
                    Assert.EndsWith("/reply?pushEntryId=e4", requests[0].Url);
                    Assert.EndsWith("/upload", requests[1].Url);
                    // The Cookie is "secretKey=" followed by Base64 RSA ciphertext, decrypted here
                    // with PKCS#1 v1.5 because fOAEP is false. Decrypting it with the private key
                    // proves the helper used the pushed public key on a numeric password.
                    var password = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(requests[1].Cookie.Substring("secretKey=".Length)), false));
                    Assert.True(int.TryParse(password, out _));
                    // The upload body is read as text. "PK" is the zip signature, and zip archives
                    // store file names unencrypted and uncompressed, so both log names can be
                    // matched directly.
                    var upload = Encoding.UTF8.GetString(requests[1].Body);
                    Assert.Contains("PK", upload);
                    Assert.Contains("同花顺期货通_1.log", upload);
                    Assert.Contains("期货通Helper_1.log", upload);
                    Assert.Contains("Success!", upload);
                }
            }
            finally
            {
                // Closing the listener also ends any GetContext call still waiting in the server
                // task.
                listener.Close();
                Directory.Delete(logDir, true);
            }
        }

        [Fact]
        public void Gms_ConnectsPushesLaunchAndDeviceAndForwardsDrawlinePushes() => _helper.Run(GmsJob);

        private static void GmsJob()
        {
            // Records the baseline first. After the auth token, exactly two more type-1000
            // requests and a session state of 3 are expected.
            var requests = GMSStub_RequestCount(1000);
            Terminal.Send(HelperMsgType.UserIDName, "u5,user5");
            Terminal.Until(() => GMSClientManager.GetInstance().UserID == "u5", "no user");
            // The AuthToken body is split at "|", and its imei part must end up in
            // AuthInfo.DeviceInfo.Imei.
            Terminal.Send(HelperMsgType.AuthToken, "imei=IM5|ver=3.0.2.41|M_qs=800~sig5");
            Terminal.Until(() => GMSStub_RequestCount(1000) == requests + 2 && GMSClientManager.GetInstance().GetSessionState() == 3, "no launch and device push");
            Assert.Equal("IM5", GMSClientManager.GetInstance().AuthInfo.DeviceInfo.Imei);

            var receipts = GMSStub_RequestCount(1001);
            // Simulates a server push keyed drawline_client_sync. Its data must reach the terminal
            // as DrawlinePush, and exactly one more type-1001 request must follow.
            Assert.Equal(0, GMSStub_ServerPush("{\"id\":\"g5\",\"endtime\":0,\"priority\":1,\"push_type\":2,\"log_type\":1,\"app_id\":\"43\",\"key\":\"drawline_client_sync\",\"data\":\"drawline-5\"}"));
            Terminal.WaitFor(HelperMsgType.DrawlinePush, "drawline-5");
            Assert.Equal(receipts + 1, GMSStub_RequestCount(1001));
        }

        [Fact]
        public void CrashMail_ReportsFromTheTerminalAndTheHelperGoOutOnceEach() => _helper.Run(CrashMailJob);

        private static void CrashMailJob()
        {
            // The accept loop serves one mail per connection and has no exit condition of its own.
            // Calling smtp.Stop in the finally block makes AcceptTcpClient throw, which ends the
            // task.
            var mails = new List<string>();
            var smtp = new TcpListener(IPAddress.Loopback, 25);
            smtp.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    using (var client = smtp.AcceptTcpClient())
                    {
                        mails.Add(ReceiveMail(client.GetStream()));
                    }
                }
            });
            // Saved here and restored in the finally block. Accepting every certificate meanwhile
            // lets SmtpClient's STARTTLS accept the self-signed Certificate.
            var validation = ServicePointManager.ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            try
            {
                ((SmtpClient)typeof(HealthReport).GetProperty("smtp_client", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Host = "127.0.0.1";

                // The mail must carry the product tag and version, a callstack line joining
                // PrivotecUIException, the message and the stack, and the exception type.
                Terminal.Send(HelperMsgType.BugReport, JsonConvert.SerializeObject(new BugReportData(true, "boom-6", " at Terminal.Run()", "-1", "System.InvalidOperationException", "happ")));
                Terminal.Until(() => mails.Count == 1, "the terminal's report was not mailed");
                Thread.Sleep(300);
                Assert.Contains("[privotec-client-future][3.0.2.41]", mails[0]);
                Assert.Contains("callstack:PrivotecUIExceptionboom-6 at Terminal.Run()", mails[0]);
                Assert.Contains("ExceptionType:System.InvalidOperationException", mails[0]);

                var exception = new Exception("helper-boom-6");
                // The first SendReport marks the exception as a repeat, so the second SendReport
                // sends no mail. After the pause, a count of exactly 2 confirms this.
                Assert.False(HealthReport.IsRepeatException(exception));
                HealthReport.SendReport(exception);
                Assert.True(HealthReport.IsRepeatException(exception));
                HealthReport.SendReport(exception);
                Terminal.Until(() => mails.Count == 2, "the helper's report was not mailed");
                Assert.Contains("helper-boom-6", mails[1]);
                Thread.Sleep(500);
                Assert.Equal(2, mails.Count);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = validation;
                smtp.Stop();
            }
        }

        [Fact]
        public void Traces_AreLeftOutWithoutClientMonitorAndErrorsAreLogged() => _helper.Run(TracesJob);

        private static void TracesJob()
        {
            // The inner-user flag is set before the trace is sent.
            Terminal.Send(HelperMsgType.IsInnerUser, "True");
            Terminal.Until(() => HappData.IsInnerUser, "no inner-user flag");
            // Counts the skip line before the trace. The trace is expected to add another skip
            // line, because ClientMonitor.dll is absent.
            var skipped = Count(Terminal.HelperLog(), "!File.Exists   ClientMonitor.dll");
            Terminal.Send(HelperMsgType.UserIDName, "u7,user7");
            Terminal.Send(HelperMsgType.Trace, JsonConvert.SerializeObject(new TraceData(TraceModuleType.Error, "20000179", "sub7", "", new List<string> { "a" })));
            Terminal.Until(() => Count(Terminal.HelperLog(), "!File.Exists   ClientMonitor.dll") > skipped, "the trace monitor was not skipped");

            // A fresh GUID makes the logged line unique in a log that the other jobs also write
            // to.
            var marker = Guid.NewGuid().ToString();
            TraceIDControl.instance.AddErrorTraceAndLog(new InvalidOperationException(marker), "sub7", "trace " + marker);
            TraceIDControl.instance.AddTraceIdOneParam(TraceModuleType.HelperError, "sub7", TraceCodeType.Defualt);
            Terminal.Until(() => Terminal.HelperLog().Contains("trace " + marker), "the error was not logged");
        }

        [Fact]
        public void Traces_AClientHandedOutStaysUsableWhenASixthAddressFillsTheCache()
        {
            // Asks for six clients at distinct addresses. The first one must still work once the
            // rest have been made, and CancelPendingRequests on a disposed HttpClient throws
            // ObjectDisposedException.
            var manager = new HttpClientManager();
            var first = manager.MakeClient(new Uri("http://127.0.0.1/trace"));
            for (var i = 1; i <= 5; i++)
            {
                manager.MakeClient(new Uri("http://127.0.0.1/trace" + i));
            }
            first.CancelPendingRequests();
        }

        private static int Count(string text, string part)
        {
            // Splitting yields one more piece than there are matches. For example, "a!b!c" split
            // at "!" gives 3 pieces, so the count is 2.
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }

        /// <summary>A loopback SMTP server's side of one mail, STARTTLS and AUTH LOGIN included; returns the mail, its body decoded.</summary>
        private static string ReceiveMail(Stream stream)
        {
            // Plays the server side of an SMTP exchange. It greets with 220, then handles one
            // command per line, collecting lines only while in DATA.
            var reader = new StreamReader(stream);
            var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
            var lines = new List<string>();
            writer.WriteLine("220 loopback");
            try
            {
                for (bool data = false; ;)
                {
                    var line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    if (data)
                    {
                        // The line "." ends DATA. It is added to lines as well, and the final body
                        // filter drops it again.
                        data = line != ".";
                        lines.Add(line);
                        if (!data)
                        {
                            writer.WriteLine("250 ok");
                        }
                    }
                    else if (line.StartsWith("EHLO"))
                    {
                        writer.WriteLine("250-loopback");
                        writer.WriteLine("250-STARTTLS");
                        writer.WriteLine("250 AUTH LOGIN");
                    }
                    else if (line.StartsWith("STARTTLS"))
                    {
                        writer.WriteLine("220 ready");
                        // The TLS handshake runs over the raw stream on TLS 1.0 or 1.2, without
                        // asking for a client certificate or checking revocation.
                        var ssl = new SslStream(stream, false);
                        ssl.AuthenticateAsServer(new X509Certificate2(Convert.FromBase64String(Certificate), ""), false, System.Security.Authentication.SslProtocols.Tls | System.Security.Authentication.SslProtocols.Tls12, false);
                        // The reader and writer are replaced, so every later command and reply
                        // goes over TLS.
                        reader = new StreamReader(ssl);
                        writer = new StreamWriter(ssl) { AutoFlush = true, NewLine = "\r\n" };
                    }
                    else if (line.StartsWith("AUTH LOGIN"))
                    {
                        // Sends two 334 challenges and reads one reply line for each, without
                        // checking the credentials.
                        writer.WriteLine("334 VXNlcm5hbWU6");
                        reader.ReadLine();
                        writer.WriteLine("334 UGFzc3dvcmQ6");
                        reader.ReadLine();
                        writer.WriteLine("235 ok");
                    }
                    else
                    {
                        data = line == "DATA";
                        // DATA gets 354 and QUIT gets 221. Every other command, such as MAIL FROM
                        // or RCPT TO, gets 250.
                        writer.WriteLine(data ? "354 go on" : line.StartsWith("QUIT") ? "221 bye" : "250 ok");
                    }
                }
            }
            catch (IOException)
            {
                // The client closed the connection after QUIT.
            }
            // The body is every line after the first blank line, without the "." terminator,
            // concatenated and decoded from Base64. For example, ["Subject: x", "", "aGk=", "."]
            // yields "hi". If there is no blank line, IndexOf returns -1 and every line is taken.
            var body = string.Concat(lines.Skip(lines.IndexOf("") + 1).Where(line => line != "."));
            // Returns the raw lines followed by the decoded body, so tests can match both headers
            // and body text.
            return string.Join("\n", lines) + "\n" + Encoding.UTF8.GetString(Convert.FromBase64String(body));
        }

        /// <summary>A self-signed certificate (CN=127.0.0.1, no password) for the loopback SMTP server's STARTTLS.</summary>
        private const string Certificate =
            "MIIJSQIBAzCCCQ8GCSqGSIb3DQEHAaCCCQAEggj8MIII+DCCA68GCSqGSIb3DQEHBqCCA6AwggOcAgEAMIIDlQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEM"
            + "AQMwDgQIYu1oAwegmXUCAggAgIIDaKWiFlB92M3Ffcx9JWH2wg2+xO+0V+k7tLA0tPyyorpuxig1KWx1VpbOtwfT66PLPZtl1foG/1y0vL7K+9au+RUc"
            + "kLVrdPollgTTKwswjHQ/1xkJmCGMEnGVUvDqa4bVWjjvCrzJK/HsEo4UjBrXlG5eoUdsLwNro9ixiILOgjEwp/Cndsh0r/UrYyQOUtYuErbkEpyYeKyI"
            + "RAIwwasp5WYeph+hnSnrzbY3ZEqpuSCJzKvxtXPLM8aRYplhyyytqy2IZrx7Nn+TiaU/MaR/Dy69+mG7pPfNPptBTxEUJXlHglXI7RqNGpb4d27S+P8Z"
            + "4rZ2kjqPc1w/w3rFlenhO3kb74Jv3M8nvBy85emyUDINjNmQep6PmU8FCsALUV7CnU2hGywJ6iUcIm+k7ryX/+T4wcb3MJP/dmNr3/UfXoAiMh+jMykQ"
            + "c5yd6VvDq8+0ezWDNfAVufl8zhpVi7+4JrM6UPNEAXPVzl2IDt3u30v8DBaVHxar8i57JyJSDnGvbj7O4iPzQsQ4FO2QOn2p9L7J8WbIT945A0At6kQ5"
            + "QQ4WfooLRBOSbkfdqSMgqhB9M9XpbKqAm/Xr9ryKf9MSDbi0lGXhYo7BAbtqUuqKs0EYJkDgfQ/0se+KqPUllcFo25M1t9ayk1GqLTxelQsHrVL0O6i2"
            + "MBJYlKYX5nYskkjCDJKO0mDj+gwFdmo9UMeAC5VQI5c/PVFDSoqs58t+MBmRlYiPlBZFuHsMfgkgEmxTijMwrk0LfFME5U78P04FZlCT/dl47vcE2JT5"
            + "FvI6C9mvqne5TivTlrtak7uqBaNCLNPt72IQjf5zoCJARLU2joh44vHzalbfRufGYS6fLtHsjYjc7zX48/r9TywpKpNfzQLpIcUlcJ5dOIVQfNhS8Amb"
            + "dsjZHRP3jgnBgJJhpDpdK+/pIwsgQHOrhyPvKjHPql98Pbt+xvxHNeN20zPIhMb8MewMd1nmvZREiveNMLCMY/8SXfETUjNyiWeudAEiHiwi9S7JtHli"
            + "tL0mxesDohMru/+2lNE1OsaF6yCqg5Ib8nM6QDSucxttcV9kZS2h503RFjZZ9kd+wDq03cio+0rPBnAaD38lbucS5Z7KokwZ41MI1G5D9Zg3AeEG9ILC"
            + "lOuu8aDy8uvnETZn3FNUVkq2eiT/RRfrMIIFQQYJKoZIhvcNAQcBoIIFMgSCBS4wggUqMIIFJgYLKoZIhvcNAQwKAQKgggTuMIIE6jAcBgoqhkiG9w0B"
            + "DAEDMA4ECLZwCmFkoI/kAgIIAASCBMho4okDtIca5QzXn6IHkLf7IgWzvPRUOjHEm9BbErm2+wS/i2ssXQfLpw1BVKWAnsq08wvLRPQBVMl+WY4zEjIb"
            + "ASzIhxKVx6UEMNDMvO7kqGqB27oWD9Lqo32Fp/ShlHSC2Ww4rXix1Y7OfuyMLmpXUqK0xfcUT7VgIrV68bAsKm9RBFeaHVfB+pG7mzW3u+tY140DdkCy"
            + "0OGDb0gWa0ghdA9xeA+2d1Z2vvIe8Orqw9K+NCQLcVTxAwxK3ayrKuwBpWfaVxEMb2nZCO550LYH2jH0qiKYEjRTPT7ywomdhV/zHz9BeddYy261XxKC"
            + "IMKnLqLykwdDBrbQiks9NCLrGtxHCb03WedtSR2p8As1L3gzeoeiy2AKzcwjCdsmJoII8cchqZpRvfVmu/Dh8/YU6IZnYRamDpGFqlKaHzLZCY0bI+eK"
            + "mpyFy8jL5CfylBsPPKP0eFBQcyyiIWv6CZ6ulaJXdV32K9yduDWqIjlCtby6dJ8YTdxZBHjTfBeS+4k3HlD6xYb8Q+sXhE1SiOapYdkMBwnVZYS3sMAn"
            + "eWNUriO6sJzY0LfjAM8bc4dZvIG1VWygLb0+u1JnvEQ+YSjB9CVeL1cQh9YHB/3yr/SiGuaTsWKVcPwIGMjHi+GNVjYN9iRDUr60MHPdx2gQ3tIHImDe"
            + "S3KEklqAlx+2gOKz3Wxo8K+moY4Wai21neLaxOX0siWvOB6NIMsgHMJAZoJrsl6S9f3DjyUDRBk8VKc9peOc5sm/wN+bbymUlB8CvCy2PV8YzQkUhuF+"
            + "6qfdUEvHQHPy/i1jUVzoxQodFQ4Ee4FZlayth08Mhxo6dyVBR6lZkTnd5nn+rRA1BlGwHzuN1IX9YivwRrumV7Y/Kjbh4ds9JTW6jx+3HehgAb5/WVBT"
            + "M8O5xhRo/elOUYwNwIX4Uv5hioH2/VNGrewo7mN9qzNTQZ9LMaj0ifSrcdIn9OA/L8Z9po5Wp2KrzUO1QL/zm8nnuCsoX76j5rkkeif/t9AtFMbDKbC8"
            + "aseLgQNfKS/tA8SzxjHeEPEwaZyL3l7V0oHrY/Lq4jPNiYZCyeVxfEk9cVcL1/9H12DC1T7URgK9paf6BsTPfw2DHkRK8vgnZSfahIwxktCPVzd6mV7J"
            + "l4T+wz4Tn17JIiosrzNaJ+nJYt9LrB9i5Q7pzvVaGEl8MWs4yJMeLMLiAPYollZqfp7BBxADugmUnjTE5QEN2D0R/rYBS4Ii5d3mdu6/GX27Ix522ukG"
            + "gyWCd55VpI9JoGW0hyvmhfh/NoUUTn5utR6idevrOtLBNBYv5Qi7DOv4nPD3ZZuNpWwpdoHsf1+7/0jcGOElg3g5Zg+uUhjvzTmLhJtMOtVx2Mf0PVqC"
            + "/WLUix8rGQFkpzOVPAOkZZ9VPoaXYyF/L6J0CzRI/Of0MGCghLrcuP38l6S4uaYatBNgu6GuB9hzNJh+V3eJydCq8B1uMwsRe/Kov+HtKMM6fZJORxlZ"
            + "987BAA6lGo55tu53zOB8WsHbaWfP1gJckFu6TzmGdYqumG5P4F21pTnVSwRbmh4EUt9rc+qcm+bcpm2x5DIKkowH3Mq+PMV571cUz8jv0kAnedidnhHq"
            + "tu8ecNVBBw+KbvI8ClDg1Ml5csVTeYHLGtr4W44xJTAjBgkqhkiG9w0BCRUxFgQUzJNSg5vi/egwYZzuTcOYvkU2koAwMTAhMAkGBSsOAwIaBQAEFKIk"
            + "+xvN1ppj+MvSH0Ib5/btjC61BAiT+ky4z3sPMAICCAA=";
    }
}
