using System;
using System.Threading;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.BusinessModule;
using Privotec.Core.Auth.V1;
using Xunit;

namespace Tests.Privotec
{
    /// <summary>
    /// The feature-access login and permission of OperationWeb against the web stand-in (started
    /// here on a free port): a feature is refused until the test itself grants it.
    /// </summary>
    public class FeatureAccessTests
    {
        [Fact]
        public async Task Login_then_a_feature_is_refused_until_the_test_grants_it()
        {
            using (var web = new WebServer.WebServer())
            {
                OperationWeb.baseUri = "http://127.0.0.1:" + web.Port;
                NewProtocol.CurrentToken = new AuthTokenV1 { AuthPassport = new AuthPassport("userid=7", 0, string.Empty) };
                OperationWeb operation = OperationWeb.getInstance();

                await operation.UserLogin();
                Assert.False(operation.current_is_bad);

                UserAppAccess refused = await operation.GetPermission("smarttrade", CancellationToken.None);
                Assert.Equal(AppAccessType.NoPermission, refused.AppAccessType);

                web.SetEntitlement("smarttrade", DateTime.UtcNow.AddDays(1));
                UserAppAccess granted = await operation.GetPermission("smarttrade", CancellationToken.None);
                Assert.Equal(AppAccessType.IsAccessable, granted.AppAccessType);
            }
        }
    }
}
