/*
 * Builds a snapshot from three sources: the market.ini text from MarketIniManager and the price
 * and code decimal tables in defaults_special_decimal. Each table entry becomes one IniEntryDto
 * with a string value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Sdk.XmlManager;

namespace Product.Data
{
    /// <summary>
    /// DataProcess 侧的 IMarketIniService 实现：从 Privotec.Sdk.XmlManager.MarketIniManager 读取 market.ini，
    /// 并把 Privotec.Core.defaults_special_decimal 中的价格小数位 / 标的小数位表一并打成 DTO 快照返回。
    /// </summary>
    internal class DpMarketIniHandler : IMarketIniService
    {
        public async Task<MarketIniSnapshot> GetMarketIniSnapshot()
        {
            var content = await MarketIniManager.GetMarketIniContent();

            var priceDecimals = new List<IniEntryDto>();
            foreach (var kv in defaults_special_decimal.price_decimal)
            {
                priceDecimals.Add(new IniEntryDto(kv.Key, kv.Value.ToString()));
            }

            var codeDecimals = new List<IniEntryDto>();
            foreach (var kv in defaults_special_decimal.code_decimal)
            {
                // Each value here is itself a dictionary, so it is flattened to a single string by
                // FormatCodeDecimal.
                codeDecimals.Add(new IniEntryDto(kv.Key, FormatCodeDecimal(kv.Value)));
            }

            return new MarketIniSnapshot
            {
                MarketIniContent = content,
                PriceDecimal = priceDecimals,
                CodeDecimal = codeDecimals,
            };
        }

        /// <summary>
        /// Joins entries as key.value pairs separated by semicolons, in the dictionary's
        /// enumeration order. For example, {X: 2, Y: 4} gives "X.2;Y.4". An empty dictionary gives
        /// an empty string.
        /// </summary>
        private static string FormatCodeDecimal(Dictionary<string, uint> codeDict)
        {
            var parts = new List<string>(codeDict.Count);
            foreach (var kv in codeDict)
            {
                parts.Add(kv.Key + "." + kv.Value.ToString());
            }
            return string.Join(";", parts);
        }
    }
}
