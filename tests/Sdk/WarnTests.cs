/*
 * Tests the alert service handler and WarnManager together: alerts added through the manager
 * appear in the handler's lists and bell status. A cloud trigger push closes its alert, adds an
 * unread result and raises CloudTriggered and ResultTriggered. It also makes the bell flash until
 * results are marked read. Adds past the free count, and updates or deletes of an unknown id, come
 * back as errors.
 */
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk.Warn;
using Product.Data;
using Xunit;

namespace Tests.Sdk
{
    [Collection("Sdk")]
    public class WarnTests
    {
        // The handler's add, update and delete of one alert dispatch to the WPF application; the
        // tests call the manager there and the handler elsewhere.
        [Fact]
        public void CloudAlertPushTurnsTheAlertOffAndRingsTheBellUntilRead()
        {
            var service = new DpWarnManagerServiceHandler();
            var cloudTriggered = new List<CloudTriggerArgDto>();
            var flashing = new List<AlertEventArgsDto>();
            service.CloudTriggered += cloudTriggered.Add;
            service.ResultTriggered += flashing.Add;
            var alert = new WarnDataDto { warn_type = WarnCondType.RZF, value = "2", type = "Cloud", Security = new SecurityDto { Market = "SHFE", Code = "rb2510" }, WarnId = "cloud-7" };
            Assert.False(WarnManager.AddNewWarn(alert.ToModel(), ImageType.Able).Result.IsError);
            // With an active alert and no unread results, the bell shows Able.
            Assert.Equal(ImageType.Able, service.GetBellStatusSync());

            var push = new CloudTriggerArg { Title = "rb2510 涨幅", Message = "上破 2%", MarketId = "SHFE", Code = "rb2510", WarnId = "cloud-7" };
            // The push carries an OFF status, and the stored alert is then expected to read Close.
            push.SetStatus("OFF");
            service.HandleCloudWarnDataTriggered(push.ToDto());

            Assert.Equal("cloud-7", Assert.Single(cloudTriggered).WarnId);
            Assert.Equal("rb2510", Assert.Single(flashing).security.Code);
            Assert.Equal(WarnStatus.Close, service.GetWarnDataListAsync(WarnType.Cloud).Result.Single(w => w.WarnId == "cloud-7").WarnStatus);
            var result = service.GetWarnResultDataList(WarnType.Cloud).First();
            Assert.True(result.UnReaded);
            Assert.Equal("cloud-7", result.warndata.WarnId);
            Assert.Equal(ImageType.Flashing, service.GetBellStatusSync());

            // With its alert closed and the result read, the bell drops to DisAble rather than
            // back to Able.
            WarnManager.MarkResultsRead(WarnType.All);
            Assert.Equal(ImageType.DisAble, service.GetBellStatusSync());
            // Deleting through the handler removes the alert, so it no longer counts against the
            // limit.
            Assert.False(service.DeleteWarnDataList(new List<WarnDataDto> { alert }).Result.IsError);
        }

        [Fact]
        public void AlertsPastTheLimitAndUnknownAlertsAreRefused()
        {
            var service = new DpWarnManagerServiceHandler();
            var free = service.GetAvaliableCount();
            // One alert more than the free count: the whole list is refused and the free count is
            // unchanged, so nothing is added in part.
            var tooMany = Enumerable.Range(0, free + 1).Select(i => new WarnDataDto { warn_type = WarnCondType.KSZF, value = "1", Security = new SecurityDto { Market = "DCE", Code = "m2509" } }).ToList();
            Assert.True(WarnManager.AddNewWarnList(tooMany.ToModelList()).Result.IsError);
            Assert.Equal(free, service.GetAvaliableCount());

            // Only the id is set; an id the manager does not know makes both update and delete
            // fail.
            var unknown = new WarnDataDto { WarnId = "no-such-alert" };
            Assert.True(WarnManager.UpdateWarnData(unknown.ToModel()).Result.IsError);
            Assert.True(WarnManager.DeleteWarnData(unknown.ToModel()).Result.IsError);
        }
    }
}
