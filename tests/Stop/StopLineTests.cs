using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flight.API;
using Flight.Base;
using Flight.Product;
using Flight.Sdk;
using Jalsavan.Sdk;
using Privotec.Interface.Rpc;
using Tests.Jalsavan;
using Xunit;

namespace Tests.Stop
{
    /// <summary>
    /// The stop-order tab pushes the account's running stop orders to the chart as stop lines
    /// (QryStopOrderWidget.AllStopOrderChanged), and the chart's side reads each record back as
    /// 018's FutureOrderHelper does (FutureStopOrder.Init): only the contracts the chart shows go,
    /// and an empty push clears the lines.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class StopLineTests : IDisposable
    {
        private readonly WebStandIn _web = new WebStandIn();

        public void Dispose() => _web.Dispose();

        [Fact(Skip = AppServiceStart.Waits)]
        public async Task StopOrdersOnShownContractsReachTheChartAsStopLines()
        {
            Assert.True(await VarietyManager.InitVariety());
            var api = ApiController.Instance;
            api.Init(new[] { "Code=rb2610", "LoginType=1" });
            var sent = new List<(int Type, string Msg)>();
            var got = new SemaphoreSlim(0);
            api.ReceiveDllMsgAction = (t, m) => { lock (sent) sent.Add((t, m)); got.Release(); };
            var shown = UserManager.Current.MainTrendCodeList;
            var rebar = new Code_F("rb2610");
            UserManager.Current.MainTrendCodeList = new List<Code_F> { rebar };
            try
            {
                QryStopOrderWidget.AllStopOrderChanged(new List<StopOrderInfo>
                {
                    new StopOrderInfo { StopID = "S1", Symbol = "rb2610", StopType = StopType.StopLoss, OrderSide = OrderSide.Sell, TriggerPx = 3480, Volume = 2, OrderType = OrderType.LimitOrder },
                    new StopOrderInfo { StopID = "S2", Symbol = "SR701", StopType = StopType.StopProfit, OrderSide = OrderSide.Buy, TriggerPx = 5600, Volume = 1 },
                });
                Assert.True(await got.WaitAsync(TimeSpan.FromSeconds(5)));
                var line = new FutureStopOrder();
                line.Init(sent[0].Msg);
                Assert.Equal((int)MsgType.StopLineSend, sent[0].Type);
                Assert.DoesNotContain(",", sent[0].Msg);
                Assert.Equal("S1", line.StopID);
                Assert.Equal(rebar.GetJALSAVANCode(), line.Code);
                Assert.Equal(((int)StopType.StopLoss).ToString(), line.StopType);
                Assert.Equal(((int)OrderSide.Sell).ToString(), line.OrderSide);
                Assert.Equal(3480, line.TriggerPx);
                Assert.Equal("2", line.Volumn);

                QryStopOrderWidget.AllStopOrderChanged(null);
                Assert.True(await got.WaitAsync(TimeSpan.FromSeconds(5)));
                Assert.Equal(string.Empty, sent[1].Msg);
            }
            finally
            {
                UserManager.Current.MainTrendCodeList = shown;
            }
        }
    }
}
