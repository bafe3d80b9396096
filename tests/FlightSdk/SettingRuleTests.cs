using System.Threading;
using Flight.Base;
using Flight.Sdk;
using Jalsavan.Sdk;
using Tests.Jalsavan;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// A trade setting saved by a settings page is the one the order path reads, whichever of
    /// SettingManager and ConfigAccessor each side goes through: the over-price page saves its base
    /// price through ConfigAccessor and an order takes its price type from it through SettingManager
    /// (SettingHelpers.GetPriceOrderType), per product; the basic page saves the default order price
    /// and its switches through SettingManager and the order board reads them through ConfigAccessor.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class SettingRuleTests
    {
        [Fact]
        public void ASettingSavedByAPageIsTheOneTheOrderPathReads()
        {
            var accessor = AppService.ConfigAccessor;
            string key = ConfigureKeys.BasicPrice.GetProductKey(ProductClass.Futures);
            string futuresBase = accessor.GetTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Futures);
            string optionBase = accessor.GetTradeSettingProperty(s => s.OverPriceBasicPrice, ProductClass.Options);
            string orderPrice = accessor.GetTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Futures);
            bool closeConfirm = accessor.GetTradeSettingProperty(s => s.CloseAvailableConfirm, ProductClass.Futures);
            var strategy = accessor.GetTradeSettingProperty(s => s.StopDefaultStrategy, ProductClass.Futures);
            try
            {
                accessor.SetTradeSettingProperty(s => s.OverPriceBasicPrice, "排队价", ProductClass.Futures);
                accessor.SetTradeSettingProperty(s => s.OverPriceBasicPrice, "超价", ProductClass.Options);
                // The window process's accessor takes each change when the data process's notice comes (in any order).
                Assert.True(SpinWait.SpinUntil(() => SettingHelpers.GetPriceOrderType(key, ProductClass.Options) == OrderType.OVER
                    && SettingHelpers.GetPriceOrderType(key, ProductClass.Futures) == OrderType.LINE, 5000));
                // Text the rule does not know falls back to the opponent-price limit order.
                SettingManager.Instance.SetValue(key, "阶梯价", ProductClass.Futures);
                Assert.Equal(OrderType.CPT, SettingHelpers.GetPriceOrderType(key, ProductClass.Futures));

                SettingManager.Instance.SetValue(ConfigureKeys.GetDefaultOrderPrice(ProductClass.Futures), "市价", ProductClass.Futures);
                SettingManager.Instance.SetValue(ConfigureKeys.CloseAvailableConfirm, "false", ProductClass.Futures);
                Assert.Equal("市价", accessor.GetTradeSettingProperty(s => s.DefaultOrderPrice, ProductClass.Futures));
                Assert.False(accessor.GetTradeSettingProperty(s => s.CloseAvailableConfirm, ProductClass.Futures));
                Assert.Equal("false", SettingManager.Instance.GetValue(ConfigureKeys.CloseAvailableConfirm, ProductClass.Futures));
                // The auto-stop page saves and reads the strategy by its description.
                string strategyKey = ConfigureKeys.AutoStopDefaultStrategy.GetProductKey(ProductClass.Futures);
                SettingManager.Instance.SetValue(strategyKey, StopOrderType.MoveStop.GetEnumDescription(), ProductClass.Futures);
                Assert.Equal(StopOrderType.DynamicTrack, accessor.GetTradeSettingProperty(s => s.StopDefaultStrategy, ProductClass.Futures));
                Assert.Equal("动态追踪", SettingManager.Instance.GetValue(strategyKey, ProductClass.Futures));
            }
            finally
            {
                accessor.SetTradeSettingProperty(s => s.OverPriceBasicPrice, futuresBase, ProductClass.Futures);
                accessor.SetTradeSettingProperty(s => s.OverPriceBasicPrice, optionBase, ProductClass.Options);
                accessor.SetTradeSettingProperty(s => s.DefaultOrderPrice, orderPrice, ProductClass.Futures);
                accessor.SetTradeSettingProperty(s => s.CloseAvailableConfirm, closeConfirm, ProductClass.Futures);
                accessor.SetTradeSettingProperty(s => s.StopDefaultStrategy, strategy, ProductClass.Futures);
            }
        }

        /// <summary>The stock-option over-price's base price read as an order type, the mid price included.</summary>
        [Fact]
        public void TheMidPriceBaseIsTheMidPriceOrderType() => Assert.Equal(OrderType.MID, StockOptionSettingManager.GetPriceOrderType("中间价"));
    }
}
