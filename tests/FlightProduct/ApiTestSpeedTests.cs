using System.Collections.Generic;
using Ctp.Core;
using Flight.Base;
using Flight.BusinessModule;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The front choice of the login windows (LoginWindow, StockOptionLoginWindow, ApiListWidget):
    /// ApiTestSpeed connects to the counter's fronts at once and takes the first that answers,
    /// against the in-memory CTP fronts of stubs/Ctp.
    /// </summary>
    public class ApiTestSpeedTests
    {
        private static Counter CtpCounter(params string[] fronts)
        {
            var apis = new List<ApiInfo>();
            for (var i = 0; i < fronts.Length; i++)
            {
                apis.Add(new ApiInfo { ApiID = i + 1, ApiName = "front" + i, TradeIP = fronts[i] });
            }
            return new Counter { CounterID = 1, CounterName = "CTP", CounterType = CounterType.CTP, ApiInfos = apis };
        }

        [Fact]
        public void TheFrontThatAnswersIsChosen()
        {
            CtpBroker.Serve("tcp://127.0.0.1:41421");
            var counter = CtpCounter("tcp://127.0.0.1:41420", "tcp://127.0.0.1:41421", "tcp://127.0.0.1:41422");

            Assert.Equal(2, new ApiTestSpeed(counter).StartAsync().ApiID);
        }

        [Fact]
        public void WithNoFrontAnsweringTheFirstIsKept()
        {
            var counter = CtpCounter("tcp://127.0.0.1:41430", "tcp://127.0.0.1:41431");

            Assert.Equal(1, new ApiTestSpeed(counter).StartAsync().ApiID);
        }
    }
}
