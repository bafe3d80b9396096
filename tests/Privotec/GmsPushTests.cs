using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.BusinessModule;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using ProductDataTests;
using Xunit;

namespace Tests.Privotec
{
    /// <summary>
    /// A GMS push in the data process, where Product.Data's start subscribes NotificationClient's handler to
    /// the console events' GMS push (the raise itself, DpConsoleEventServiceHandler.Dispatch, names
    /// the WPF Application, as do the auth-update, feedback and community handlers): a cloud alert's
    /// push (the sample on Privotec's OtherTestPage) reaches the alert centre through the warn service.
    /// </summary>
    public class GmsPushTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public GmsPushTests(DataProcessDomain domain) => _domain = domain;

        private static List<CloudTriggerArgDto> Push(string type)
        {
            InnerUser.Init("u005", "gms005", "gms005"); // its alert files under users/gms005
            var triggered = new List<CloudTriggerArgDto>();
            AppService.GetService<IWarnManagerService>().CloudTriggered += triggered.Add;
            NotificationClient.Current.ConsoleEvents_GmsPushMessageEvent("{\"title\":\"预警通知\",\"alert\":\"i2505 触发预警\",\"protocol\":\"{\\\"type\\\":\\\"" + type +
                "\\\",\\\"time\\\":\\\"1742970920395\\\",\\\"market\\\":\\\"UCFD\\\",\\\"security_code\\\":\\\"i2505\\\",\\\"business_id\\\":\\\"29109\\\",\\\"operation\\\":\\\"OFF\\\"}\"}");
            return triggered;
        }

        [Fact]
        public void A_cloud_alert_push_reaches_the_alert_centre() => _domain.Run(() =>
        {
            var arg = Assert.Single(Push("12"));
            Assert.Equal(("预警通知", "i2505 触发预警", "UCFD", "i2505", "29109"), (arg.Title, arg.Message, arg.MarketId, arg.Code, arg.WarnId));
            Assert.Equal((WarnStatus.Close, CloudTriggerType.BASIC), (arg.Status, arg.TriggerType));
            Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1742970920395).LocalDateTime, arg.TriggerTime);
            return Task.CompletedTask;
        });

        [Fact]
        public void A_push_of_an_unknown_type_is_dropped() => _domain.Run(() =>
        {
            Assert.Empty(Push("99"));
            return Task.CompletedTask;
        });
    }
}
