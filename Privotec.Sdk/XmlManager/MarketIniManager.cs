using System.IO;
using System.Text;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk.StockDataCorrelation;
using Privotec.Util;

namespace Privotec.Sdk.XmlManager
{
    /// <summary>
    /// The market ini (internal\market.ini beside the program): its text, and the price decimals
    /// that differ from a market's default, which it puts into defaults_special_decimal. Section
    /// [price_decimal] holds "key=decimals"; section [code_decimal] holds
    /// "key=prefix.decimals;prefix.decimals" (the decimals of codes starting with each prefix).
    /// </summary>
    public static class MarketIniManager
    {
        private static string _content;

        public static string MarketIniPath => Path.Combine(StockCommonClass.InternalDirectoryPath, "market.ini");

        /// <summary>
        /// Reads the market ini (again when reload is set, else only once) and applies its decimals.
        /// </summary>
        public static Task StartInitMarketIni(bool reload)
        {
            return Task.Run(() =>
            {
                if (_content != null && !reload)
                {
                    return;
                }
                string content = string.Empty;
                try
                {
                    if (File.Exists(MarketIniPath))
                    {
                        content = File.ReadAllText(MarketIniPath, Encoding.UTF8);
                    }
                }
                catch (IOException ex)
                {
                    LogHelper.Quote.LogError($"market.ini not read: {ex.Message}");
                }
                Apply(content);
                _content = content;
            });
        }

        /// <summary>
        /// The market ini's text, read first if it was not yet; empty when there is none.
        /// </summary>
        public static async Task<string> GetMarketIniContent()
        {
            if (_content == null)
            {
                await StartInitMarketIni(false);
            }
            return _content;
        }

        /// <summary>
        /// Puts the decimals of a market ini text into defaults_special_decimal (entries that do not
        /// read as numbers are left out).
        /// </summary>
        public static void Apply(string content)
        {
            var ini = PrivotecHelper.ParseIniString(content, ParseIniFlag.TrimSpace);
            lock (defaults_special_decimal.price_decimal)
            {
                defaults_special_decimal.price_decimal.Clear();
                defaults_special_decimal.code_decimal.Clear();
                if (ini.TryGetValue("price_decimal", out var prices))
                {
                    foreach (var item in prices)
                    {
                        if (uint.TryParse(item.Value, out var decimals))
                        {
                            defaults_special_decimal.price_decimal[item.Key] = decimals;
                        }
                    }
                }
                if (ini.TryGetValue("code_decimal", out var codes))
                {
                    foreach (var item in codes)
                    {
                        var prefixes = new Dictionary<string, uint>();
                        foreach (var entry in item.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var dot = entry.LastIndexOf('.');
                            if (dot > 0 && uint.TryParse(entry.Substring(dot + 1), out var decimals))
                            {
                                prefixes[entry.Substring(0, dot)] = decimals;
                            }
                        }
                        defaults_special_decimal.code_decimal[item.Key] = prefixes;
                    }
                }
            }
        }
    }
}
