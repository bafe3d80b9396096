using Flight.Base;
using Jalsavan.Sdk;
using Tests.Jalsavan;
using Xunit;

namespace Tests.EnumNames
{
    /// <summary>
    /// A Zhengzhou option's order code is built from its side's enum name (Code_F joins
    /// OptionSide.ToString()), so the side must have one name: with a second name (CALL, Put) the
    /// counter would get "SR701CALL5800".
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class OptionSideNameTests : IDisposable
    {
        private readonly WebStandIn _web = new WebStandIn();

        public void Dispose() => _web.Dispose();

        [Fact]
        public async Task AZhengzhouOptionsCodeCarriesItsSideLetter()
        {
            Assert.True(await VarietyManager.InitVariety());

            var call = new Code_F("SR2701C5800", Exchange_F.CZCE);
            Assert.Equal(ProductClass.Options, call.ProductClass);
            Assert.Equal("SR701C5800", call.InstrumentId);
            Assert.Equal("SR701P5800", new Code_F("SR2701P5800", Exchange_F.CZCE).InstrumentId);
        }
    }
}
