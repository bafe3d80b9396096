using System;
using System.IO;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface.Rpc;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The data process's config store (ConfigService, as AppService resolves it in the data
    /// process, for the user signed in when it was first resolved): a property set by its path is
    /// written to the user's file, read back by a store built again (as after a restart) and
    /// announced to the store's listeners.
    /// </summary>
    public class ConfigServiceTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public ConfigServiceTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        private static IConfigService Store()
        {
            if (NewProtocol.CurrentToken == null)
            {
                string account = "cfg" + Guid.NewGuid().ToString("N").Substring(0, 8);
                NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u013&account=" + account, 0, "", account, "") };
            }
            return AppService.GetService<IConfigService>();
        }

        [Fact]
        public void APropertySetIsSavedAnnouncedAndReadBackAfterReload() => _domain.Run(SetJob);

        private static Task SetJob()
        {
            var store = Store();
            ConfigChangedEventArgs notice = null;
            store.ConfigChanged += e => notice = e;

            Assert.Equal("1", store.GetPropertyJson("MouseOrderConfigModel", "MouseOrderSkip"));
            store.SetPropertyJson("MouseOrderConfigModel", "MouseOrderSkip", "5");

            Assert.Equal("MouseOrderConfigModel", notice.ConfigType);
            Assert.Equal("MouseOrderSkip", notice.PropertyPath);
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "mouseOrder.json")));
            var reloaded = (IConfigService)Activator.CreateInstance(Type.GetType("Product.Data.ConfigService, Product.Data", true));
            Assert.Equal("5", reloaded.GetPropertyJson("MouseOrderConfigModel", "MouseOrderSkip"));
            return Task.CompletedTask;
        }

        [Fact]
        public void AnUnknownConfigTypeOrPropertyIsRefused() => _domain.Run(RefusedJob);

        private static Task RefusedJob()
        {
            var store = Store();
            Assert.ThrowsAny<Exception>(() => store.GetPropertyJson("NoSuchConfigModel", "Value"));
            Assert.ThrowsAny<Exception>(() => store.SetPropertyJson("MouseOrderConfigModel", "NoSuchProperty", "1"));
            return Task.CompletedTask;
        }
    }
}
