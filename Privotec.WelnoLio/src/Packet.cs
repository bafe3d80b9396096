/*
 * Builds and parses the text-level pieces of the message-center wire protocol, with GBK as the
 * text encoding throughout. It frames outgoing bodies with a fixed 13-byte header. It converts
 * between strings, hex lengths and bytes, and extracts server addresses from a comma-separated
 * server list. LoginReply only names the keys that can appear in the server's verification reply.
 */
using Privotec.MqApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Privotec.WelnoLio
{
    /// <summary>
    /// PrivotecTcpClient.ReceiveVerify compares reply lines against VerifyCode from this set; the
    /// other names are not read in the code shown here.
    /// </summary>
    public sealed class LoginReply
    {
        public const string reply = "Reply";
        public const string verify_code = "VerifyCode";
        public const string sequence = "Sequence";
        public const string performance = "Performance";
        public const string backup_ip = "BackupIP";
        public const string appendix = "Append";
        public const string server_version = "S-Version";
        public const string server_language = "S-Language";
        public const string base64_encoded_passport = "Passport64";
        public const string prompt_info = "PromptText";

        public const string server_time = "S-Time";
        public const string server_AnlysisType = "S-AnlysisType";
    }  
    public sealed class Packet
    {
        public const string UA_Login_Type = "A";
        public const string UA_Login_Value_ASK = "login";
        public const string UT_Login_Value_LangEncode_ZHCNGBK = "zh_CN.GBK";
        public const string PushMsgs = "pushmsgs";
        /// <summary>
        /// Four flag bytes, eight ASCII hex length digits and one zero byte: 4 + 8 + 1 = 13, the
        /// layout AddPacketHeader writes.
        /// </summary>
        public const int PacketHeaderLength = 13;
        public const int PacketFlagLength = 4;
        /// <summary>
        /// The read loop treats any body of exactly this size as a heartbeat and drops it. The
        /// session's heartbeat sends a 4-byte Environment.TickCount to match.
        /// </summary>
        public const int HeartBeatLength = 4;
        public const int PacketFlag = 0XFD;
        public const string M_wg = "M_wg";
        public static Encoding GbkEncod = Encoding.GetEncoding("gbk");
        #region 静态的函数
        /// <summary>
        /// Parses a hexadecimal string, so "1F" gives 31. Any parse failure, such as "xyz" or an
        /// out-of-range value, returns 0 instead of throwing.
        /// </summary>
        public static int HeStr2Int(string length)
        {
            int intLength = 0;
            try
            {
                intLength = Convert.ToInt32(length, 16);
            }
            catch
            {
                return intLength;
            }
            return intLength;
        }
        public static string Base64Encode(string source)
        {
            return Convert.ToBase64String(GbkEncod.GetBytes(source));
        }
        public static byte[] StringToBytes(string source)
        {
            return GbkEncod.GetBytes(source);
        }
        /// <summary>
        /// BitConverter uses the machine's byte order; an Int16 yields two bytes.
        /// </summary>
        public static byte[] ShortToBytes(Int16 length)
        {
            return BitConverter.GetBytes(length);
        }
        /// <summary>
        /// Despite the name, this overload takes a UInt32 and returns four bytes.
        /// </summary>
        public static byte[] ShortToBytes(UInt32 length)
        {
            return BitConverter.GetBytes(length);
        }
        public static string BytesToString(byte[] data)
        {
            return GbkEncod.GetString(data, 0, data.Length);
        }
        /// <summary>
        /// Replaces data with header plus body. An empty array is left unchanged and gets no
        /// header.
        /// </summary>
        public static void AddPacketHeader(ref byte[] data)
        {
            if (data.Length == 0)
            {
                return;
            }
            byte[] packetFlag = new byte[]
                {
                    PacketFlag,
                    PacketFlag,
                    PacketFlag,
                    PacketFlag
                };
            // The length is written as eight lowercase hex characters. For a 300-byte body that is
            // "0000012c", sent as ASCII bytes. An int's largest value, 7fffffff, still fits in
            // eight digits.
            string length = Convert.ToString(data.Length, 16).PadLeft(8, '0');
            byte[] lengtharr = StringToBytes(length);
            var list = packetFlag.ToList();
            list.AddRange(lengtharr);
            // The zero byte ends the header and makes it 13 bytes long.
            list.Add(0);
            list.AddRange(data);
            data = list.ToArray();
        }
        /// <summary>
        /// 解析所有行情服务器地址
        /// </summary>
        /// <param name="infos"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static List<ServerInfo> AnalysisServers(string infos,string Key)
        {
            // Each comma-separated entry must have at least three colon-separated fields. The
            // third field is a semicolon list, and the entry is used only if that list contains
            // Key.
            var infolist = new List<ServerInfo>();

            try
            {
                foreach (var item in infos.Split(','))
                {
                    var infoarr=item.Split(':');

                    // An entry with fewer than three fields throws here. The catch then returns
                    // whatever servers were collected before it.
                    if (infoarr[2].Split(';').Contains(Key))
                    {
                        //匹配Ip:Port 格式
                        string ipPortPattern = "^\\d*.\\.\\d*.\\.\\d*.\\.\\d*.:\\d*";
                        //匹配Ipsart-Ipend 格式
                        string ipIpPattern = "\\d*.\\.\\d*.\\.\\d*.\\.\\d*-\\d*";


                        // The ip:port pattern is anchored to the start of the entry. The range
                        // pattern can match anywhere in it, so one entry can yield servers from
                        // both patterns.
                        var ipPortCollection = Regex.Matches(item, ipPortPattern);//ip:port格式
                        var ipIpCollection = Regex.Matches(item, ipIpPattern);//ip-ip格式

                        foreach (var info in ipPortCollection)
                        {
                            var ipPort = info.ToString().Split(':');
                            // Only matches that split into exactly two parts become a ServerInfo.
                            if (ipPort.Length==2)
                            {
                                var model = new ServerInfo() { Ip = ipPort[0], Port = ipPort[1] };
                                infolist.Add(model);
                            }
                        }

                        foreach (var info in ipIpCollection)
                        {
                            var ipIp = info.ToString().Split('-');
                            if (ipIp.Length == 2)
                            {
                                // For a dash-separated match, the text after the dash is stored in
                                // Port.
                                var model = new ServerInfo() { Ip = ipIp[0], Port = ipIp[1] };
                                infolist.Add(model);
                            }
                        }
                    }
                }
            }
            catch 
            {
                // On any failure the partially filled list is returned, not an empty one.
                return infolist;
            }

            return infolist;
        }
        #endregion

    }
}
