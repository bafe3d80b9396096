/*
 * Static holder for session state and file paths shared across the SDK. It keeps the current
 * credentials, token and user-data interfaces, and caches daily market info per parent market. It
 * also builds path strings under the entry assembly's folder and %appdata%. A CRC of the install
 * folder path, written as hex, becomes the file name of the user-history paths, so different
 * install locations get different files.
 */
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    public static class NewProtocol
    {
        public static string UserName { get; set; }
        public static string Password { get; set; }
        public static AuthTokenV1 CurrentToken { get; set; }

        /// <summary>The user's watch list, as Product.IntelligenceTrade's start sets it (Product.Data's FuturesWatchList) and its contract grid queries it.</summary>
        public static ISelfStockFun SelfStock { get; set; }

        /// <summary>The user's block stocks, as Product.IntelligenceTrade's start sets them (Product.Data's BlockStock).</summary>
        public static IBlockStockFun BlockStock { get; set; }

        /// <summary>True when the quote config's Debug/InternalLan is enabled (Product.IntelligenceTrade's start reads it at login).</summary>
        public static bool IsInternalLan { get; set; }
        /// <summary>
        /// The choice depends on DataCenter.IsAuthTest, which is read once, when AppdataPath is
        /// initialized.
        /// </summary>
        private static string FilePathName { get => DataCenter.IsAuthTest ? @"HeUsrTest" : @"HeUsr"; }

        /// <summary>
        /// Results are cached by parent market, so every child market shares one fetch. The lookup
        /// and the store are separate steps, so concurrent first calls can each fetch, and the last
        /// one stored stays.
        /// </summary>
        public static async Task<MarketDailyInfo> QueryMarketDailyInfo(Market market)
        {
            Market parent_market = market.ParentMarket;
            if (MarketDailyInfos.TryGetValue(parent_market, out MarketDailyInfo info))
                return info;
            var rsp = await DataCenterWrap.RequestMarketIniFileV2(parent_market);
            MarketDailyInfo daily = MarketDailyInfo.LoadFromIniString(rsp.AsString());
            MarketDailyInfos[parent_market] = daily;
            return daily;
        }

        public static bool IsDebugMode { get; } = false;
        public static bool IsUseLocalBlockTree { get; set; } = false;

        private static ConcurrentDictionary<Market, MarketDailyInfo> MarketDailyInfos { get; } = new();

        /// <summary>
        /// 根据字符串的CRC生成文件名
        /// </summary>
        public static string GetCrcString(string data, bool isNewMd5Path=false)
        {
            if (!isNewMd5Path) {
                return NewProtocol.GetCRCStr(Encoding.GetEncoding("GB2312").GetBytes(data)) + @".dat";
            }else {
                return NewProtocol.GetCRCStr(Encoding.GetEncoding("GB2312").GetBytes(data)) + @"_FNew.dat";
            }
        }
        /// <summary>
        /// Runs a reflected 16-bit CRC with polynomial 0xA001 starting from 0xFFFF, holding the low
        /// byte in crc_hi and the high byte in crc_lo. Example: the single byte 0x01 ends with
        /// register 0x807E, and the result is "7E80" because the low byte is written first.
        /// </summary>
        public static string GetCRCStr(byte[] data)
        {
            byte crc_hi = 0xff;
            byte crc_lo = 0xff;
            byte crc_x25_hi = 0x1;
            byte crc_x25_lo = 0xa0;
            byte[] bytes = data;
            int i;
            int j;
            for (i = 0; i < bytes.Length; i++)
            {
                crc_hi ^= bytes[i];
                for (j = 0; j <= 7; j++)
                {
                    byte t_lo = crc_lo;
                    byte t_hi = crc_hi;
                    crc_lo >>= 1;
                    crc_hi >>= 1;
                    if ((t_lo & 1) == 1) crc_hi |= 0x80;
                    if ((t_hi & 1) == 1)
                    {
                        crc_lo ^= crc_x25_lo;
                        crc_hi ^= crc_x25_hi;
                    }
                }
            }
            byte[] bytesCrc = { crc_hi, crc_lo };
            return ByteToHexStr(bytesCrc, bytesCrc.Length);
        }
        /// <summary>
        /// Writes two uppercase hex digits per byte for the first size bytes. A null array gives an
        /// empty string, and size must not exceed the array length.
        /// </summary>
        public static string ByteToHexStr(byte[] bytes, int size)
        {
            string hexString = string.Empty;
            if (bytes != null)
            {
                for (int i = 0; i < size; i++)
                {
                    hexString += bytes[i].ToString("X2");
                }
            }
            return hexString;
        }
        public static IPositionStock PositionStock
        {
            get
            {
                return _positionstock;
            }
            // Set-once: after a non-null value is stored, later assignments are ignored. Assigning
            // null first leaves the property unset.
            set
            {
                if (_positionstock == null)
                {
                    _positionstock = value;
                }
            }
        }
        /// <summary>
        /// Captured from DataCenter.Current when the type initializes, so this reference never
        /// changes afterward. That is why DataService's check in OnLoginOK sees the same object
        /// every time.
        /// </summary>
        public static DataCenter DataCenter { get; } = DataCenter.Current;

        public static FileCloudStorage FileCloud { get => FileCloudStorage.GetInstance(); }

        public static UserRecordHistory UserRecordHistory { get; } = new UserRecordHistory();

        /// <summary>
        /// Built from the entry assembly's folder, falling back to this assembly's folder when
        /// there is no entry assembly. Like the paths below, it is computed once when the type
        /// initializes.
        /// </summary>
        public static string UserConfigFilePath { get; } = Path.Combine(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(NewProtocol).Assembly).Location), "users", "config");
        public static string NetWorkSettingFilePath { get; } = Path.Combine(UserConfigFilePath, "Network.xml");
        public static string ThemeConfigFilePath { get; } = Path.Combine(UserConfigFilePath, "theme_config.xaml");
        public static string RemoteServicesFilePath { get; } = Path.Combine(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(NewProtocol).Assembly).Location), "workspace", "Services.xml");
        public static string AppdataPath { get; } = Path.Combine(Environment.ExpandEnvironmentVariables("%appdata%"), FilePathName);
        /// <summary>
        /// The file name is the CRC of the install folder, so moving the install changes which
        /// history file is used.
        /// </summary>
        public static string UserHistoryPath { get; } = Path.Combine(AppdataPath, NewProtocol.GetCrcString(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(NewProtocol).Assembly).Location)));
        public static string UserHistoryMD5Path { get; } = Path.Combine(AppdataPath, NewProtocol.GetCrcString(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(NewProtocol).Assembly).Location), true));
        private static IPositionStock _positionstock;
    }
}
