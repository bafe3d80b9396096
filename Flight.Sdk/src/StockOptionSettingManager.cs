/*
 * Maps stock-option price-type labels to order types and numeric codes, and reads or refreshes the
 * stock-option section of the app configuration. Every read of that section goes through the
 * StockOptionConfig property, which asks the shared config accessor each time. SyncOptionSetting
 * pulls option-class values from SettingManager, converts flags, labels and numbers into config
 * fields, and hands the config back with Set. The lookups (lots per variety, over-prices per
 * market, over-price points per symbol) read those fields, log any exception, and fall back to
 * empty results or defaults instead of throwing.
 */
using Flight.API;
using Flight.Base;
using Privotec.Util;
using System;
using System.Collections.Generic;
using Jalsavan.Sdk;

namespace Flight.Sdk
{
    public class StockOptionSettingManager
    {
        public static StockOptionConfig StockOptionConfig
        {
            get
            {
                // Nothing is cached here, so each access calls the accessor anew, including every
                // read and write in the chains below.
                return Jalsavan.Sdk.AppService.ConfigAccessor.Get<StockOptionConfig>();
            }
        }
        public static OrderType GetPriceOrderType(string priceType)
        {
            // Null or unrecognised labels match no case, leaving the CPT default.
            OrderType type = OrderType.CPT;
            switch (priceType)
            {
                case "排队价":
                    type = OrderType.LINE;
                    break;
                case "对价":
                case "对手价":
                    type = OrderType.CPT;
                    break;
                case "市价":
                    type = OrderType.MKT;
                    break;
                case "超价":
                    type = OrderType.OVER;
                    break;
                case "最新价":
                    type = OrderType.LAST;
                    break;
                case "中间价":
                    type = OrderType.MID;
                    break;
            }
            return type;
        }
        public static int GetPriceOrderValue(string priceType)
        {
            // Codes are 0 LINE, 1 CPT, 2 OVER, 3 MKT, 4 LAST and 5 MID, with 1 also the default
            // for unknown labels. GetPriceOrderType(int) reverses this, so converting a label to a
            // code and then to an OrderType gives the same result as the string overload.
            int type = 1;
            switch (priceType)
            {
                case "排队价":
                    type = 0;
                    break;
                case "对价":
                case "对手价":
                    type = 1;
                    break;
                case "市价":
                    type = 3;
                    break;
                case "超价":
                    type = 2;
                    break;
                case "最新价":
                    type = 4;
                    break;
                case "中间价":
                    type = 5;
                    break;
            }
            return type;
        }
        public static OrderType GetPriceOrderType(int priceType)
        {
            // Codes outside 0 to 5 give CPT, matching the default of the other two mappings.
            OrderType type = OrderType.CPT;
            switch (priceType)
            {
                case 0:
                    type = OrderType.LINE;
                    break;
                case 1:
                    type = OrderType.CPT;
                    break;
                case 3:
                    type = OrderType.MKT;
                    break;
                case 2:
                    type = OrderType.OVER;
                    break;
                case 4:
                    type = OrderType.LAST;
                    break;
                case 5:
                    type = OrderType.MID;
                    break;
            }
            return type;
        }


        /// <summary>
        /// 获取点数
        /// </summary>
        /// <param name="variety">合约品种代码(如 “CU”,”IF”)</param>
        /// <returns>商品点数 找不到返回全局默认手数</returns>
        public static string GetLotsByVariety(string variety)
        {
            try
            {

                var pointList = StockOptionConfig.StockOptionDefaultLotsSettingConfig.DicMarketVarietyPoint;
                // A variety with no entry of its own gets the global default point, converted to
                // text.
                if (!pointList.ContainsKey(variety))
                {
                    var point = StockOptionConfig.StockOptionDefaultLotsSettingConfig.DefaultLotsGlobalPoint;
                    return point.ToString();
                }
                return pointList[variety];
            }
            catch (Exception exp)
            {
                // Any failure, for example a null config section, is logged and yields an empty
                // string, so callers must handle empty as well as numeric text.
                APMLogger.AddTradeExceptionAndLocal(exp, "StockOptionSettingManager.GetLotsByVariety", $"{exp}");
                return string.Empty;
            }

        }

        /// <summary>
        /// 根据交易所名称获取所有品种设置的超价
        /// </summary>
        /// <param name="marketName"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetOverPriceByMarketName(string marketName)
        {
            //买入|卖出
            try
            {
                Dictionary<string, string> dicOverPrice = new Dictionary<string, string>();
                // Entries are keyed by Kind, so if two entries for the market share a Kind, the
                // later one in the list wins. Values are kept exactly as stored, in the buy|sell
                // form noted above.
                StockOptionConfig.StockOptionOverPriceSettingConfig.OverPriceList.FindAll(o => o.Market == marketName)?.ForEach(o => dicOverPrice[o.Kind] = o.Value);

                return dicOverPrice;
            }
            catch (Exception exp)
            {
                APMLogger.AddTradeExceptionAndLocal(exp, "StockOptionSettingManager.GetOverPriceByMarketName", $"{exp}");
                // On failure an empty dictionary is returned, not null.
                return new Dictionary<string, string>();
            }
        }


        /// <summary>
        /// 获取超价
        /// </summary>
        /// <param name="orderSide"></param>
        public static void GetOverPricePoint(string symbol, Exchange_F exchange, OrderSide orderSide, out OrderType orderType, out int overPoint)
        {
            // This is set before the try block, so the order type comes from BasicPrice even when
            // the point lookup below fails.
            orderType = GetPriceOrderType(StockOptionConfig.StockOptionOverPriceSettingConfig.BasicPrice);
            // Points resolve in three layers: 1 by default, then the global BuyOver or SellOver if
            // it parses as an integer, then a per-variety entry if one exists.
            overPoint = 1;

            try
            {
                var code_F = new Code_F(symbol);

                // Any side other than Buy uses the sell settings.
                if (orderSide == OrderSide.Buy)
                {
                    if (int.TryParse(StockOptionConfig.StockOptionOverPriceSettingConfig.BuyOver, out var buyOver))
                        overPoint = buyOver;
                }
                else
                {
                    if (int.TryParse(StockOptionConfig.StockOptionOverPriceSettingConfig.SellOver, out var sellOver))
                        overPoint = sellOver;
                }

                // The per-variety entry is found by matching the exchange's enum description
                // against Market and this variety code against Kind.
                string variety = code_F.GetVarietyCode();
                //机动价优先用品种设置
                string overPoints = StockOptionConfig.StockOptionOverPriceSettingConfig.OverPriceList.Find(o => o.Market == exchange.GetEnumDescription() && o.Kind == variety)?.Value;
                if (!string.IsNullOrEmpty(overPoints))
                {
                    // For example, a stored value of "3|2" gives 3 for a buy and 2 for a sell. For
                    // a sell, a value with no '|' makes points[1] throw, and a non-numeric part
                    // makes int.Parse throw. Either way the exception is caught below, and
                    // overPoint keeps the global value set earlier.
                    string[] points = overPoints.Split('|');
                    if (orderSide == OrderSide.Buy)
                    {
                        overPoint = int.Parse(points[0]);
                    }
                    else
                    {
                        overPoint = int.Parse(points[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and both out values keep whatever was assigned
                // before the failure.
                APMLogger.AddTradeExceptionAndLocal(ex, "SettingHelpers.GetOverPrice", ex.ToString());
            }
        }

        public static void SyncOptionSetting()
        {
            // Each value is read for ProductClass.Options. Flags go through GetBoolValue, so
            // anything that is not a parseable boolean becomes false.
            StockOptionConfig.StockOptionBasicSetting.OrderConfirm = GetBoolValue(SettingManager.Instance.GetValue(ConfigureKeys.OrderConfirm, ProductClass.Options));
            StockOptionConfig.StockOptionBasicSetting.CloseAvailableConfirm = GetBoolValue(SettingManager.Instance.GetValue(ConfigureKeys.CloseAvailableConfirm, ProductClass.Options));
            StockOptionConfig.StockOptionBasicSetting.BackHandConfirm = GetBoolValue(SettingManager.Instance.GetValue(ConfigureKeys.BackHandConfirm, ProductClass.Options));
            StockOptionConfig.StockOptionBasicSetting.ModifyPriceConfirm = GetBoolValue(SettingManager.Instance.GetValue(ConfigureKeys.ModifyPriceConfirm, ProductClass.Options));
            StockOptionConfig.StockOptionBasicSetting.ThreeKeyDoubleClickFastClose = GetBoolValue(SettingManager.Instance.GetValue(ConfigureKeys.ThreeKeyDoubleClickFastClose, ProductClass.Options));
            // Price settings are stored as the numeric codes from GetPriceOrderValue, so an
            // unknown label is saved as 1.
            StockOptionConfig.StockOptionBasicSetting.DefaultCloseOrderPrice = GetPriceOrderValue(SettingManager.Instance.GetValue(ConfigureKeys.DefaultCloseOrderPrice, ProductClass.Options));
            StockOptionConfig.StockOptionBasicSetting.DefaultOrderPrice = GetPriceOrderValue(SettingManager.Instance.GetValue(ConfigureKeys.DefaultOrderPrice, ProductClass.Options));
            StockOptionConfig.StockOptionBasicSetting.BackhandOrderType = GetPriceOrderValue(SettingManager.Instance.GetValue(ConfigureKeys.BackhandOrderType, ProductClass.Options));
            // Only that exact label gives 0; any other value, including null, gives 1.
            StockOptionConfig.StockOptionBasicSetting.PointPositionListNum = SettingManager.Instance.GetValue(ConfigureKeys.PointPositionListNum, ProductClass.Options) == "该合约默认手数" ? 0 : 1;
            StockOptionConfig.StockOptionBasicSetting.RatioPingCang = GetPriceOrderValue(SettingManager.Instance.GetValue(ConfigureKeys.RatioPingCang, ProductClass.Options));
            StockOptionConfig.StockOptionBasicSetting.AccountClearOrderType = GetPriceOrderValue(SettingManager.Instance.GetValue(ConfigureKeys.AccountClearOrderType, ProductClass.Options));
            StockOptionConfig.StockOptionBasicSetting.LockOrderType = GetPriceOrderValue(SettingManager.Instance.GetValue(ConfigureKeys.LockOrderType, ProductClass.Options));

            //系数比例
            StockOptionConfig.StockOptionDefaultLotsSettingConfig.DefalutLotsType = SettingManager.Instance.GetValue(ConfigureKeys.MoneyPercent, ProductClass.Options) == "true" ? 1 : 0;
            // A missing or non-integer value gives 0.
            StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsType = int.TryParse(SettingManager.Instance.GetValue(ConfigureKeys.LotsType, ProductClass.Options), out int value) ? value : 0;
            // This value is read through the typed trade-setting accessor rather than
            // SettingManager. The cast truncates, so 12.9 becomes 12.
            StockOptionConfig.StockOptionDefaultLotsSettingConfig.MoneyPercent = (int)(Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<decimal>(s => s.MoneyPercent, ProductClass.Options));
            // This value and the remaining settings below are copied as raw strings without
            // parsing or validation.
            StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsPercent = SettingManager.Instance.GetValue(ConfigureKeys.LotsPercent, ProductClass.Options);
            StockOptionConfig.StockOptionDefaultLotsSettingConfig.LotsMultiple = SettingManager.Instance.GetValue(ConfigureKeys.LotsMultiple, ProductClass.Options);

            //超价
            StockOptionConfig.StockOptionOverPriceSettingConfig.BasicPrice = SettingManager.Instance.GetValue(ConfigureKeys.BasicPrice, ProductClass.Options);

            //自动追价
            StockOptionConfig.StockOptionFollowPriceSetting.FollowPriceTriggeringConditions = SettingManager.Instance.GetValue(ConfigureKeys.FollowPriceTriggeringConditions, ProductClass.Options);
            StockOptionConfig.StockOptionFollowPriceSetting.FollowingPrice = SettingManager.Instance.GetValue(ConfigureKeys.FollowingPrice, ProductClass.Options);
            StockOptionConfig.StockOptionFollowPriceSetting.StopFollowPriceStep = SettingManager.Instance.GetValue(ConfigureKeys.StopFollowPriceStep, ProductClass.Options);

            //风控
            StockOptionConfig.TradeSecuritySetting.TipRiskRate = SettingManager.Instance.GetValue(ConfigureKeys.TipRiskRate, ProductClass.Options);
            StockOptionConfig.TradeSecuritySetting.RiskRateLimit = SettingManager.Instance.GetValue(ConfigureKeys.RiskRateLimit, ProductClass.Options);
            StockOptionConfig.TradeSecuritySetting.AutoComfirmSettlement = SettingManager.Instance.GetValue(ConfigureKeys.AutoComfirmSettlement, ProductClass.Options);


            // Hands the updated config back to the accessor to store it, after all fields above
            // have been assigned.
            Jalsavan.Sdk.AppService.ConfigAccessor.Set<StockOptionConfig>(StockOptionConfig);
        }

        private static bool GetBoolValue(string value)
        {
            // bool.TryParse ignores case and surrounding whitespace and fails on null, so null,
            // empty or any other text returns false.
            if (bool.TryParse(value, out var result))
            {
                return result;
            }
            return false;
        }
    }
}
