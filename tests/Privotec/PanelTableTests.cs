/*
 * Checks the panel lists that FuncComponentConfigManager gives each quotation page for its trend,
 * candle and tick views. Both tests reach the singleton through Table, which makes sure a token
 * with a passport is set before the first use. They then assert which component types a page's
 * list holds.
 */
using Jalsavan.Sdk;
using Privotec.BusinessModule;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Xunit;

namespace Tests.Privotec
{
    public class PanelTableTests
    {
        private static FuncComponentConfigManager Table()
        {
            // The table is built on first use from the logged-in user's token; an unpaid one here.
            if (NewProtocol.CurrentToken?.AuthPassport == null)
                NewProtocol.CurrentToken = new AuthTokenV1 { AuthPassport = new AuthPassport(string.Empty, 0, string.Empty) };
            return FuncComponentConfigManager.Instance;
        }

        [Fact]
        public void Each_market_page_gets_its_own_panels_per_view()
        {
            var table = Table();

            // The index-futures trend view holds both the fund participation chart and the
            // participant position amounts, so one page can carry several panels.
            var indexFutureTrend = table.GetTrendComponents(QuotationLayoutKeys.IndexFuture);
            Assert.Contains(ComponentType.FundCumulativeParticipationChart, indexFutureTrend);
            Assert.Contains(ComponentType.ParticipantLongShortPositionAmounts, indexFutureTrend);
            Assert.Contains(ComponentType.UpDownsTrend, table.GetTrendComponents(QuotationLayoutKeys.@global));
            Assert.NotEmpty(table.GetCandleComponents(QuotationLayoutKeys.IndexFuture));
            Assert.NotEmpty(table.GetTickComponents(QuotationLayoutKeys.GoldSpot));
        }

        [Fact]
        public void A_page_without_panels_gets_an_empty_list_that_changes_nothing()
        {
            var table = Table();

            // Adding to the list returned for SHSZ must not reach the table: the second call is
            // asserted empty, so a caller may change what it gets.
            var none = table.GetTickComponents(QuotationLayoutKeys.SHSZ);
            none.Add(ComponentType.TickChart);

            Assert.Empty(table.GetTickComponents(QuotationLayoutKeys.SHSZ));
        }
    }
}
