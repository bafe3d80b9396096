/*
 * Checks that DIY-arbitrage trade settings saved by one DiyArbitrageSettingManager are read back
 * by a new manager on the same path, and that the shared instance's file path differs between
 * accounts logged in through NewProtocol.CurrentToken.
 */
using System.IO;
using Flight.Base;
using Flight.Sdk;
using Privotec.Core.Auth.V1;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The DIY-arbitrage trade settings as the configuration service persists them
    /// (new DiyArbitrageSettingManager(path) registered as a config persister).
    /// </summary>
    public class DiyArbitrageSettingPersisterTests
    {
        [Fact]
        public void SavedSettingsAreLoadedByTheNextPersister()
        {
            // A random temp folder means no earlier file exists, so the first Load gives the
            // default, CPT.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "DiyArbitrage", "TradeSetting.json");
            var first = new DiyArbitrageSettingManager(path);
            var config = (DiyArbitrageSettingConfig)first.Load();
            Assert.Equal(OrderType.CPT, config.DefaultTriggerOrderType);

            config.DefaultTriggerOrderType = OrderType.LAST;
            first.Save(config);

            // A fresh manager on the same path shows the value came from the saved file.
            var loaded = (DiyArbitrageSettingConfig)new DiyArbitrageSettingManager(path).Load();
            Assert.Equal(OrderType.LAST, loaded.DefaultTriggerOrderType);
        }

        [Fact]
        public void EachAccountHasItsOwnSettingsFile()
        {
            string FileOf(string account)
            {
                // FilePath is read right after the token changes, so the two paths differ only if
                // the path follows the current account.
                Jalsavan.Sdk.NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("account=" + account, 0, "", account, "") };
                return DiyArbitrageSettingManager.Instance.FilePath;
            }
            Assert.NotEqual(FileOf("diyA52"), FileOf("diyB52"));
        }
    }
}
