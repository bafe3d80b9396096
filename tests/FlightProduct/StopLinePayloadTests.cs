using System.Reflection;
using System.Threading.Tasks;
using Flight.Base;
using Flight.Product;
using Jalsavan.Sdk;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The stop line the host chart hands to StopInteractHelper.OperateStopOrder ("operate|stop ID|
    /// code|stop type|side|price|volume"): its parse into the stop order, the price snapped to the
    /// variety's tick in the order side's direction. OperateStopOrder itself goes on to the WPF
    /// dispatcher, which does not load under Mono, so the test calls the parse it starts with.
    /// The varieties come from the web stand-in, and the code's variety is read through
    /// AppService's code DB, so the test runs in AppService's collection.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class StopLinePayloadTests
    {
        private static OperateType Parse(string line, out StopOrderInfo info)
        {
            var parse = typeof(StopInteractHelper).GetMethod("GetOperateType", BindingFlags.NonPublic | BindingFlags.Instance);
            var args = new object[] { line, null };
            var type = (OperateType)parse.Invoke(new StopInteractHelper(), args);
            info = (StopOrderInfo)args[1];
            return type;
        }

        [Fact]
        public async Task TheLineBecomesAStopOrderAtATickOnTheSidesSide()
        {
            using (new WebStandIn())
            {
                Assert.True(await VarietyManager.InitVariety());
            }
            double step = VarietyManager.VarietyInfos["rb"].PriceStep;

            Assert.Equal(OperateType.Add, Parse($"1|S7|rb2610|{(int)StopType.StopProfit}|{(int)OrderSide.Sell}|{3520 * step + step / 2}|2", out var sell));
            Assert.Equal("S7", sell.StopID);
            Assert.Equal("rb2610", sell.Symbol);
            Assert.Equal(Exchange_F.SHFE, sell.Exchange);
            Assert.Equal(StopType.StopProfit, sell.StopType);
            Assert.Equal(OrderSide.Sell, sell.OrderSide);
            Assert.Equal(3521 * step, sell.TriggerPx, 6);
            Assert.Equal(2, sell.Volume);

            Assert.Equal(OperateType.Delete, Parse($"3|S7|rb2610|{(int)StopType.StopLoss}|{(int)OrderSide.Buy}|{3520 * step + step / 2}|2", out var buy));
            Assert.Equal(3520 * step, buy.TriggerPx, 6);
        }

        [Fact]
        public void ALineOfOtherFieldsOrOfAnUnknownVarietyIsIgnored()
        {
            Assert.Equal(OperateType.Defualt, Parse("1|S7|rb2610|2|2|3520", out var shortLine));
            Assert.Null(shortLine);
            Assert.Equal(OperateType.Defualt, Parse("1|S7|zq2610|2|2|3520|1", out var unknown));
            Assert.Null(unknown);
        }
    }
}
