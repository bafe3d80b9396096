using Flight.Base;
using Jalsavan.Sdk;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// Contract codes as the window process parses them (Code_F): the code table is asked through
    /// AppService in the data process, which holds none of these, so the varieties fetched from the
    /// web services decide the exchange and the exchange's own code form.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class CodeSymbolTests : IDisposable
    {
        private readonly WebStandIn _web = new WebStandIn();

        public void Dispose() => _web.Dispose();

        [Fact]
        public async Task CodesTakeTheirVarietysExchangeAndItsCodeForm()
        {
            Assert.True(await VarietyManager.InitVariety());

            var rebar = new Code_F("rb2610");
            Assert.Equal(Exchange_F.SHFE, rebar.Exchange);
            Assert.Equal("rb2610", rebar.InstrumentId);
            Assert.False(rebar.IsBad);

            // Zhengzhou orders take a three-digit year-month.
            var sugar = new Code_F("SR2701");
            Assert.Equal(Exchange_F.CZCE, sugar.Exchange);
            Assert.Equal("SR701", sugar.InstrumentId);
            Assert.Equal("SR2701", sugar.DisplayCode);

            Assert.True(new Code_F("zz2701").IsBad);
        }
    }
}
