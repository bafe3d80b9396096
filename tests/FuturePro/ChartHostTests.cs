using Drawing.Abstraction.DrawLineToolInterface;
using Product.FuturePro.Chart;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FuturePro
{
    /// <summary>
    /// The HTTP access the window process hands the draw-line tool, reaching the web stand-in
    /// through the program's URL override.
    /// </summary>
    [Collection("Jalsavan web")]
    public class ChartHostTests : IClassFixture<WebStandIn>
    {
        private readonly ChartDrawLineHttpHelper _http = new ChartDrawLineHttpHelper();

        [Fact]
        public async Task UrlKeyIsLookedUpAndAnsweredByTheWebStandIn()
        {
            var answer = await _http.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.GET, "Operation", "application/json", 4000, string.Empty, new Dictionary<string, string> { ["source"] = "futures-pc_1" }, string.Empty);

            Assert.Contains("DiyArbitrageQuote", answer);
        }

        [Fact]
        public async Task UnknownUrlKeyGivesNoAnswer()
        {
            Assert.Equal(string.Empty, await _http.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.GET, "NoSuchUrl", "application/json", 4000, string.Empty, null, string.Empty));
        }
    }
}
