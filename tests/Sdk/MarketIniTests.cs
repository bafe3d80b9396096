/*
 * Feeds MarketIniManager.Apply an INI text and checks what lands in the static
 * defaults_special_decimal tables, then applies an empty text in finally.
 */
using Privotec.Core;
using Privotec.Sdk.XmlManager;
using Xunit;

namespace Tests.Sdk
{
    public class MarketIniTests
    {
        [Fact]
        public void TheMarketIniDecimalsGoIntoTheSpecialDecimalTables()
        {
            try
            {
                // A non-numeric value is dropped. In a code_decimal entry, each prefix-dot-digits
                // part becomes a dictionary item and a part with no dot is ignored, so code_UGFF
                // yields 2 items.
                MarketIniManager.Apply("[price_decimal]\ndecimal_UCFS=3\nbad_UCFS=x\n[code_decimal]\ncode_UGFF=si.1;lc.2;broken\n");

                Assert.Equal(3u, defaults_special_decimal.price_decimal["decimal_UCFS"]);
                Assert.False(defaults_special_decimal.price_decimal.ContainsKey("bad_UCFS"));
                var prefixes = defaults_special_decimal.code_decimal["code_UGFF"];
                Assert.Equal(2, prefixes.Count);
                Assert.Equal(2u, prefixes["lc"]);
            }
            finally
            {
                MarketIniManager.Apply(string.Empty);
            }
        }
    }
}
