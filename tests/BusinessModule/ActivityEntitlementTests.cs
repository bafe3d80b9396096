using System;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Flight.BusinessModule;
using Tests.Jalsavan;
using Xunit;

/// <summary>
/// The trade activities as the login runs them (Flight.BusinessModule's ActivityManager): the products the user
/// holds unlock the smart split orders and the reposition helper, and a user who joined an
/// activity reports progress, against the web stand-in (through the shipped URL override).
/// </summary>
[Collection("Jalsavan web")]
public class ActivityEntitlementTests
{
    [Fact]
    public async Task HeldProductsUnlockTheHelpersAndOnlyAJoinedUserReports()
    {
        using (var web = new WebStandIn())
        {
            var account = new BrokerAccount("C1", 1, "7301");
            await ActivityManager.GetSmartTradeActivityBenefits();
            Assert.False(ActivityManager.IsSupportSmartTrade);
            await ActivityManager.UploadActivitiesProgress(account);
            Assert.Empty(web.Server.ActivityReports);

            web.Server.SetEntitlement("算法拆单", DateTime.UtcNow.AddDays(14));
            web.Server.SetEntitlement("SMART_TRADE_APP_ID", DateTime.UtcNow.AddDays(14));
            await ActivityManager.GetSmartTradeActivityBenefits();
            Assert.True(ActivityManager.IsSupportSmartTrade);
            Assert.False(ActivityManager.IsSupportReposition);
            await ActivityManager.UploadActivitiesProgress(account);
            var report = Assert.Single(web.Server.ActivityReports);
            Assert.Contains("\"client\":\"pc\"", report);
            Assert.Contains("\"trade_frequency\":\"0\"", report);
        }
    }
}
