using Drawing.Abstraction.DrawLineToolInterface;
using Newtonsoft.Json;
using Privotec.DrawLineTool.Model;
using Product.FuturePro.Chart;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FuturePro
{
    /// <summary>
    /// The HTTP access the window process hands the draw-line tool, reaching the web stand-in
    /// through the program's URL override; J8: the cloud sync's requests (Privotec.DrawLineTool's request and reply
    /// models) through the shipped URL keys. The session cookie CookieManager fetches goes through
    /// wininet, which Mono lacks, so the user's cookie is sent as a header here.
    /// </summary>
    [Collection("Jalsavan web")]
    public class ChartHostTests : IClassFixture<WebStandIn>
    {
        private readonly ChartDrawLineHttpHelper _http = new ChartDrawLineHttpHelper();

        [Fact]
        public async Task UnknownUrlKeyGivesNoAnswer()
        {
            Assert.Equal(string.Empty, await _http.DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod.GET, "NoSuchUrl", "application/json", 4000, string.Empty, null, string.Empty));
        }

        private Task<string> Request(string user, IDrawLineHttpHelper.HttpMethod method, string urlKey, string data, string parameters) =>
            _http.DrawlineHttpCommonRequestAsync(method, urlKey, "application/json", 4000, data, new Dictionary<string, string> { ["Cookie"] = "userid=" + user }, parameters);

        [Fact]
        public async Task AnUploadedLineIsListed()
        {
            var ids = JsonConvert.DeserializeObject<CloudIds>(await Request("u1", IDrawLineHttpHelper.HttpMethod.GET, "GetDrawLineCloudIDUrl", string.Empty, "count=1"));
            long id = Assert.Single(ids.Data);
            var upload = new UploadNewLineRequest { Market = "UCFS", Code = "rb2605", DeviceID = "d1" };
            upload.LineList.Add(new UploadLineMode { ID = id, LineType = 1, Period = "16384", Page = "0", LineXmlData = "<Line />" });
            var uploaded = await Request("u1", IDrawLineHttpHelper.HttpMethod.POST, "UploadDrawLineToCloudUrl", JsonConvert.SerializeObject(upload), string.Empty);
            Assert.Contains($"\"line_id\":{id},\"version\":\"1\"", uploaded);

            var list = JsonConvert.DeserializeObject<CloudMetaDataResponse>(await Request("u1", IDrawLineHttpHelper.HttpMethod.GET, "GetDrawLineMetaDataUrl", string.Empty, "market=UCFS&hq_code=rb2605&source=1"));
            Assert.Equal(0, list.Code);
            var page = Assert.Single(list.Data);
            Assert.Equal("16384", page.Period);
            var line = Assert.Single(page.LineList);
            Assert.Equal(id, line.ID);
            Assert.Equal("1", line.Version);
        }

        private class CloudIds
        {
            [JsonProperty("data")]
            public List<long> Data { get; set; }
        }
    }
}
