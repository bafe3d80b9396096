using System;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Sdk;
using Jalsavan.Sdk;
using Tests.Jalsavan;
using Xunit;

namespace Tests.Stop
{
    /// <summary>
    /// The over-price parameter page's per-variety ticks as it saves them (SettingManager: reset,
    /// then one "buy|sell" entry per variety on its market) and as an over-price order reads them
    /// (SettingHelpers.GetOverPricePoint): the variety's entry wins over the global ticks until the
    /// page resets the list.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class OverPricePointTests : IDisposable
    {
        private readonly WebStandIn _web = new WebStandIn();

        public void Dispose() => _web.Dispose();

        [Fact]
        public async Task AVarietysTicksOverrideTheGlobalOnesUntilThePageResetsThem()
        {
            Assert.True(await VarietyManager.InitVariety());
            var rebar = new Code_F("rb2610");
            string market = rebar.Exchange.GetEnumDescription();
            var settings = SettingManager.Instance;
            settings.ResetModify(ProductClass.Futures, ConfigureKeys.OverPriceSet);
            SettingHelpers.GetOverPricePoint(rebar.InstrumentId, rebar.Exchange, OrderSide.Buy, out _, out int globalBuy);

            settings.UpdateOverPrice(market, rebar.GetVarietyCode(), $"{globalBuy + 6}|{globalBuy + 8}");
            SettingHelpers.GetOverPricePoint(rebar.InstrumentId, rebar.Exchange, OrderSide.Buy, out _, out int buy);
            SettingHelpers.GetOverPricePoint(rebar.InstrumentId, rebar.Exchange, OrderSide.Sell, out _, out int sell);
            Assert.Equal(globalBuy + 6, buy);
            Assert.Equal(globalBuy + 8, sell);
            Assert.Equal($"{globalBuy + 6}|{globalBuy + 8}", settings.GetOverPriceByMarketName(market)[rebar.GetVarietyCode()]);
            Assert.Empty(settings.GetOverPriceByMarketName(market + "x"));

            settings.ResetModify(ProductClass.Futures, ConfigureKeys.OverPriceSet);
            SettingHelpers.GetOverPricePoint(rebar.InstrumentId, rebar.Exchange, OrderSide.Buy, out _, out int reset);
            Assert.Equal(globalBuy, reset);
        }
    }
}
