/*
 * Round-trips each kind of settings persister through files in a per-test temporary folder:
 * Base64-encoded parent orders, JSON through a prefix-keyed factory, XML, INI, and right state
 * written into an existing config.xml; an undecodable file loads as an empty model.
 */
using System.IO;
using Flight.Base;
using Jalsavan.Sdk;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The data process's config service saves and loads each setting through the persister
    /// registered for its type, as Product.Data's ConfigService registers them.
    /// </summary>
    public class ConfigPersisterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose
        /// removes it whether or not the test wrote there.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "jal-config-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void ParentOrdersRoundTripBase64Encoded()
        {
            var path = Path.Combine(_dir, "multi", "TD", "20261214");
            var persister = new OrderParentManagerPersister(path, new Base64ContentCrypto());
            var orders = new ParentOrderListModel();
            orders.ParentOrderList.Add(new ParentOrder { ParentOrderID = "P1", GroupID = "G1" });

            persister.Save(orders);

            // The saved order id must not appear in plain text, which shows the content went
            // through the Base64 crypto.
            Assert.DoesNotContain("P1", File.ReadAllText(path));
            var loaded = (ParentOrderListModel)new OrderParentManagerPersister(path, new Base64ContentCrypto()).Load();
            Assert.Equal("G1", Assert.Single(loaded.ParentOrderList).GroupID);
        }

        [Fact]
        public void JsonXmlAndIniSettingsRoundTrip()
        {
            var factory = new GenericConfigFactory();
            // The key's text after the prefix fills the {0} in the path, so
            // "OptionMarketConfigModel:market" saves to market.json, as checked below.
            factory.Register<OptionMarketConfigModel>("OptionMarketConfigModel:", Path.Combine(_dir, "{0}.json"));
            var json = factory.Create("OptionMarketConfigModel:market");
            json.Save(new OptionMarketConfigModel { MarketSortList = { "自定义" } });
            // Reading the last entry keeps the check valid even if the model starts with entries
            // of its own.
            Assert.Equal("自定义", ((OptionMarketConfigModel)json.Load()).MarketSortList.Last());
            Assert.True(File.Exists(Path.Combine(_dir, "market.json")));

            var xml = new XmlConfigPersister<TradePersonConfig>(Path.Combine(_dir, "TradePersonConfig.xml"));
            xml.Save(new TradePersonConfig { Accounts = new List<AccountConfig> { new AccountConfig { Id = "8001", WindowSize = "800,600" } } });
            Assert.Equal("800,600", ((TradePersonConfig)xml.Load()).Accounts.Single(a => a.Id == "8001").WindowSize);

            var ini = new IniConfigPersister<OverlapConfigModel>(Path.Combine(_dir, "over_lap.ini"));
            var overlap = new OverlapConfigModel();
            overlap.Trend["IF"] = "1";
            ini.Save(overlap);
            // The Trend dictionary is written under an INI section [Trend].
            Assert.Contains("[Trend]", File.ReadAllText(Path.Combine(_dir, "over_lap.ini")));
            Assert.Equal("1", ((OverlapConfigModel)ini.Load()).Trend["IF"]);
        }

        [Fact]
        public void RightStateIsSavedBesideTheFilesOtherSettings()
        {
            var path = Path.Combine(_dir, "config.xml");
            Directory.CreateDirectory(_dir);
            // An item the persister does not own must survive the save beside the new state.
            File.WriteAllText(path, "<privotec><config_flag><item name=\"other\" value=\"x\" /></config_flag></privotec>");

            new RightConfigPersister(path).Save(new RightConfigModel { fuquan_state = "0,1" });

            Assert.Contains("name=\"other\"", File.ReadAllText(path));
            Assert.Equal("0,1", ((RightConfigModel)new RightConfigPersister(path).Load()).fuquan_state);
        }

        [Fact]
        public void UnreadableEncodedFileLoadsEmpty()
        {
            var path = Path.Combine(_dir, "broken");
            Directory.CreateDirectory(_dir);
            // Content that is not valid Base64 must load as an empty order list rather than
            // failing.
            File.WriteAllText(path, "not base64 %%");

            var loaded = (ParentOrderListModel)new OrderParentManagerPersister(path, new Base64ContentCrypto()).Load();

            Assert.Empty(loaded.ParentOrderList);
        }
    }
}
