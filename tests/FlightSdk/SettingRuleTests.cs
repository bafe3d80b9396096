using Flight.Base;
using Flight.Sdk;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The order price type a trading screen takes from the saved setting
    /// (SettingHelpers.GetPriceOrderType over SettingManager's users\setting.xml), per product.
    /// </summary>
    public class SettingRuleTests
    {
        [Fact]
        public void SavedPriceTextGivesTheOrderTypeOfItsProduct()
        {
            ConfigureKeys.SetBasicSettingssProduct(ProductClass.Futures);
            string key = ConfigureKeys.BasicPrice;
            SettingManager.Instance.SetValue(key, "排队价", ProductClass.Futures);
            SettingManager.Instance.SetValue(key, "超价", ProductClass.Options);

            Assert.Equal(OrderType.LINE, SettingHelpers.GetPriceOrderType(key, ProductClass.Futures));
            Assert.Equal(OrderType.OVER, SettingHelpers.GetPriceOrderType(key, ProductClass.Options));

            // 对价 and text the rule does not know both fall back to the opponent-price limit order.
            SettingManager.Instance.SetValue(key, "对价", ProductClass.Futures);
            Assert.Equal(OrderType.CPT, SettingHelpers.GetPriceOrderType(key, ProductClass.Futures));
            SettingManager.Instance.SetValue(key, "阶梯价", ProductClass.Futures);
            Assert.Equal(OrderType.CPT, SettingHelpers.GetPriceOrderType(key, ProductClass.Futures));
            Assert.Equal("阶梯价", SettingManager.Instance.GetValue(key.Replace("-Option-", "-Future-"), "", true));
        }
    }
}
