using System;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface.Rpc;
using Product.Data;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// A trade setting saved through ConfigAccessor as the settings pages save it, and read back:
    /// the three-key page's two product classes (A and Q) reach the futures and the option node,
    /// and the value stands in the user's settings file when the store is built again. The store's
    /// change notice is not handed on: ConfigAccessor takes it on the WPF dispatcher, which does
    /// not run here.
    /// </summary>
    [Collection("Jalsavan web")]
    public class TradeSettingNodeTests
    {
        private static IConfigService NewStore() => new WithoutNotices((IConfigService)Activator.CreateInstance(Type.GetType("Product.Data.ConfigService, Product.Data", true)));

        private sealed class WithoutNotices : IConfigService
        {
            private readonly IConfigService _store;
            public WithoutNotices(IConfigService store) => _store = store;
            public string GetConfigJson(string configTypeName) => _store.GetConfigJson(configTypeName);
            public void SetConfigJson(string configTypeName, string configJson) => _store.SetConfigJson(configTypeName, configJson);
            public string GetPropertyJson(string configTypeName, string propertyPath) => _store.GetPropertyJson(configTypeName, propertyPath);
            public void SetPropertyJson(string configTypeName, string propertyPath, string valueJson) => _store.SetPropertyJson(configTypeName, propertyPath, valueJson);
            public event Action<ConfigChangedEventArgs> ConfigChanged { add { } remove { } }
        }

        [Fact]
        public void ASettingSavedForAProductClassIsReadBackFromItsNode()
        {
            string account = "set" + Guid.NewGuid().ToString("N").Substring(0, 8);
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u017&account=" + account, 0, "", account, "") };
            var accessor = new ConfigAccessor(NewStore());
            bool futures = accessor.GetTradeSettingProperty(s => s.OrderConfirm, ProductClass.Futures);
            bool option = accessor.GetTradeSettingProperty(s => s.OrderConfirm, ProductClass.Options);

            accessor.SetTradeSettingProperty(s => s.OrderConfirm, !futures, ProductClass.All);
            accessor.SetTradeSettingProperty(s => s.OrderConfirm, !option, ProductClass.Options);

            var reloaded = new ConfigAccessor(NewStore());
            Assert.Equal(!futures, reloaded.GetTradeSettingProperty(s => s.OrderConfirm, ProductClass.Futures));
            Assert.Equal(!option, reloaded.GetTradeSettingProperty(s => s.OrderConfirm, ProductClass.Options));

            accessor.SetTradeSettingProperty(s => s.OrderConfirm, futures, ProductClass.All);
            accessor.SetTradeSettingProperty(s => s.OrderConfirm, option, ProductClass.Options);
        }
    }
}
