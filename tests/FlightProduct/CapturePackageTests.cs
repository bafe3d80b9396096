using FlightTests;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using Privotec.Interface;
using Privotec.Util;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The packet capture page (CapturePackageControl): a trade caller's request and its response
    /// reach the trade-caller service's Requested and Responsed (the data process's
    /// DpTradeCallerHandler, by the name AppService registers it under, with the caller
    /// registered) under one id, as the page pairs them, and the response is shown as JSON as the
    /// page writes it (JsonParser.AllowNaNSerialize, read back by JsonHelper for its tree), against
    /// the CTP stand-in.
    /// </summary>
    public class CapturePackageTests
    {
        [Fact]
        public void AnAssetQueryIsCapturedAsOnePairAndShownAsJson()
        {
            const string address = "tcp://127.0.0.1:41341";
            CtpBroker.Serve(address).AddInvestor("9999", "8841", "pw", 250000);
            var caller = CtpLogin.Caller(address, new BrokerAccount("C1", 1, "8841"), "pw");
            Assert.Equal(0, caller.Init().Result.ErrorNo);
            var service = (ITradeCallerService)Activator.CreateInstance(Type.GetType("Product.Data.DpTradeCallerHandler, Product.Data", true));
            var requests = new ConcurrentQueue<RequestArg>();
            var responses = new ConcurrentQueue<ResponseArg>();
            service.Requested += requests.Enqueue;
            service.Responsed += responses.Enqueue;
            service.Register(caller);

            caller.GetAssestInfo().Wait();

            Assert.True(SpinWait.SpinUntil(() => responses.Any(r => r.Result is ResultInfo<AssetInfo>), 5000));
            var response = responses.First(r => r.Result is ResultInfo<AssetInfo>);
            var request = requests.Single(r => r.ID == response.ID);
            Assert.Equal(BusinessType.GetAssestInfo, request.Type);
            Assert.Equal("8841", request.BrokerAccount);
            Assert.Equal(address, request.Address);

            var json = JsonHelper.GetJObjectByString(JsonParser.Instanse.AllowNaNSerialize(response.Result));
            Assert.NotNull(json);
            Assert.Equal(250000, (double)json["Data"]["CurrentBalance"]);
            service.UnRegister(caller);
            caller.Dispose();
        }
    }
}
