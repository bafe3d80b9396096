/*
 * Helpers for the text side of the message-center protocol: GBK conversion between strings and
 * bytes, Base64 of GBK text, hex length parsing, and a framing step. The framing step prefixes a
 * payload with four flag bytes, an eight-digit hex length and a zero byte. LoginReply collects key
 * names that may appear in a verification reply. AnalysisServers turns a comma-separated server
 * description into ServerInfo entries, which ServerInfoCollection then rotates through.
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
    /// Key strings for the key=value lines of a verification reply; PrivotecTcpClient.ReceiveVerify
    /// compares each line's key with verify_code.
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
        /// 通知头长度
        /// </summary>
        public const int PacketHeaderLength = 13;

        /// <summary>
        /// 标识长度
        /// </summary>
        public const int PacketFlagLength = 4;

        /// <summary>
        /// 心跳包长度
        /// </summary>
        public const int HeartBeatLength = 4;

        /// <summary>
        /// 标识
        /// </summary>
        public const int PacketFlag = 253;

        public const string M_wg = "M_wg";

        /// <summary>
        /// GBK编码类
        /// </summary>
        /// <example>字节转为中文时可用</example>
        /// <code>
        /// string str = Packet.GbkEncod.GetString(bytes);
        /// </code>
        public static System.Text.Encoding GbkEncod = System.Text.Encoding.GetEncoding("gbk");

        /// <summary>
        /// 将16进制字符串转为10进制字符串
        /// </summary>
        /// <param name="length">16进制字符串</param>
        /// <returns>通知数据长度</returns>
        public static int HeStr2Int(string length)
        {
            // Convert.ToInt32 with base 16 accepts at most eight hex digits and reads them as a
            // two's-complement 32-bit value, so "1a" gives 26 and "ffffffff" gives -1. Any string
            // it rejects, such as "xyz" or nine digits, falls into the catch and yields 0, which
            // callers cannot tell apart from a real zero length.
            var notifyLength = 0;
            try
            {
                notifyLength = Convert.ToInt32(length, 16);
            }
            catch
            {
                return notifyLength;
            }
            return notifyLength;
        }
        /// <summary>
        /// base64编码
        /// </summary>
        /// <param name="source">需编码信息</param>
        /// <returns>编码后的信息</returns>
        public static string Base64Encode(string source)
        {
            // The text is encoded as GBK first, so the Base64 output depends on GBK byte values
            // rather than UTF-16 or UTF-8, and decoding must use GBK as well.
            byte[] vs = GbkEncod.GetBytes(source);
            return System.Convert.ToBase64String(vs);
        }
        /// <summary>
        /// GBK格式字符串转字节数组
        /// </summary>
        /// <param name="source">源格式信息</param>
        /// <returns></returns>
        /// <example>
        /// 1.需发送登录通知信息时，可通过该方法编码：Packet.StringToBytes(String.Format(REQUESTTOKENHED, _instid, base64Token));
        /// 2.需要解析MessageCenter返回的中文信息时，可先将返回的汉字通过GbkEncod转换为String字符串：Packet.GbkEncod.GetString(bytes);
        /// </example>
        public static byte[] StringToBytes(string source)
        {
            return GbkEncod.GetBytes(source);
        }
        /// <summary>
        /// 生成发送给服务器的通知数据的数据长度信息
        /// </summary>
        /// <param name="length">发送给服务器的通知数据</param>
        /// <returns>通知数据长度信息</returns>
        public static byte[] ShortToBytes(short length)
        {
            // BitConverter writes in the machine's byte order, giving two bytes for a short; the
            // uint overload below gives four.
            return BitConverter.GetBytes(length);
        }
        public static byte[] ShortToBytes(uint length)
        {
            return BitConverter.GetBytes(length);
        }
        /// <summary>
        /// 消息中心返回字节数组格式的Body包
        /// </summary>
        /// <param name="data">消息中心返回体</param>
        /// <returns>转换后的Body包的字符串 含回车换行，使用时需去除回车换行\r\n等</returns>
        /// <example>登录认证、数据推送后的消息体数据，通过该方法转换为文本数据。 </example>
        public static string BytesToString(byte[] data)
        {
            return GbkEncod.GetString(data, 0, data.Length);
        }
        /// <summary>
        /// 给推送服务器数据加头部
        /// </summary>
        /// <param name="data">源数据</param>
        /// <remarks>如果数据为空数组则不予处理</remarks>
        public static void AddPacketHeader(ref byte[] data)
        {
            // Resulting layout: bytes 0-3 are 253, bytes 4-11 are the ASCII hex digits of the
            // payload length padded to eight characters, and byte 12 is zero. That makes 13 bytes
            // before the payload, matching PacketHeaderLength. For a 26-byte payload the length
            // part is "0000001a", with lowercase digits.
            var packetFlag = new byte[] { PacketFlag, PacketFlag, PacketFlag, PacketFlag };
            var notifyLength = new byte[0];
            // An empty payload leaves the caller's array untouched, so a header with a zero length
            // is never built.
            if (data.Length == 0) return;
            notifyLength = StringToBytes(Convert.ToString(data.Length, 16).PadLeft(8, '0'));
            var packet = packetFlag.ToList();
            packet.AddRange(notifyLength);

            packet.Add(new byte());
            packet.AddRange(data);

            // The caller's variable is pointed at the new array through ref; the original array
            // itself is not modified.
            data = packet.ToArray();
        }
        /// <summary>
        /// 根据返回来的消息中心地址，分析出消息中心IP列表
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        public static List<ServerInfo> AnalysisServers(string infos, string Key)
        {
            var servers = new List<ServerInfo>();
            try
            {
                string[] PapaServers = infos.Split(',');
                foreach (var srv in PapaServers)
                {
                    string[] entry = srv.Split(':');
                    // An entry with fewer than three ':' fields throws IndexOutOfRangeException
                    // here, which ends the whole loop; servers added from earlier entries are
                    // still returned.
                    string[] Distribute = entry[2].Split(';');
                    if (Distribute.Contains(Key))
                    {
                        string pattern_ip = @"^\d*.\.\d*.\.\d*.\.\d*.:\d*";
                        string pattern_range = @"\d*.\.\d*.\.\d*.\.\d*-\d*";
                        MatchCollection strlist_ip = Regex.Matches(srv, pattern_ip);
                        MatchCollection strlist_range = Regex.Matches(srv, pattern_range);
                        foreach (var ip_strinfo in strlist_ip)
                        {
                            string[] ip = ip_strinfo.ToString().Split(':');
                            if (ip.Length == 2)
                            {
                                ServerInfo info = new ServerInfo() { Ip = ip[0], Port = ip[1] };
                                servers.Add(info);
                            }
                        }
                        foreach (var ranges_strinfo in strlist_range)
                        {
                            // For a range match the text after '-' is stored in Port and the part
                            // before it in Ip.
                            string[] ranges = ranges_strinfo.ToString().Split('-');
                            if (ranges.Length == 2)
                            {
                                ServerInfo info = new ServerInfo() { Ip = ranges[0], Port = ranges[1] };
                                servers.Add(info);
                            }
                        }
                    }
                }
            }
            catch
            {
                return servers;
            }
            return servers;
        }
    }
}
