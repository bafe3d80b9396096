using System;
using System.IO;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface.Rpc;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The data process's config store (ConfigService, resolved by the name 006's AppService
    /// registers it under): a property set by its path is written to the user's file, read back by
    /// a store built again (as after a restart) and announced to the store's listeners.
    /// </summary>
    [Collection("Jalsavan web")]
    public class ConfigServiceTests
    {
        private static IConfigService NewStore() => (IConfigService)Activator.CreateInstance(Type.GetType("Product.Data.ConfigService, Product.Data", true));

        [Fact]
        public void APropertySetIsSavedAnnouncedAndReadBackAfterReload()
        {
            string account = "cfg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u013&account=" + account, 0, "", account, "") };
            var store = NewStore();
            ConfigChangedEventArgs notice = null;
            store.ConfigChanged += e => notice = e;

            Assert.Equal("1", store.GetPropertyJson("MouseOrderConfigModel", "MouseOrderSkip"));
            store.SetPropertyJson("MouseOrderConfigModel", "MouseOrderSkip", "5");

            Assert.Equal("MouseOrderConfigModel", notice.ConfigType);
            Assert.Equal("MouseOrderSkip", notice.PropertyPath);
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "mouseOrder.json")));
            Assert.Equal("5", NewStore().GetPropertyJson("MouseOrderConfigModel", "MouseOrderSkip"));
        }

        [Fact]
        public void AnUnknownConfigTypeOrPropertyIsRefused()
        {
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u013&account=cfgbad", 0, "", "cfgbad", "") };
            var store = NewStore();
            Assert.ThrowsAny<Exception>(() => store.GetPropertyJson("NoSuchConfigModel", "Value"));
            Assert.ThrowsAny<Exception>(() => store.SetPropertyJson("MouseOrderConfigModel", "NoSuchProperty", "1"));
        }
    }
}
