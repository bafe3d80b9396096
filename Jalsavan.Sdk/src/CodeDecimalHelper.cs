/*
 * Works out how many decimal places a security's prices use. GetCodeDecimal routes by market: DIY
 * arbitrage markets go to their contract manager, option-strategy codes are resolved through their
 * underlying option, and other markets try a per-market prefix table before falling back to
 * GetDefaultDecimal, which checks a per-market price table and then the market's own digit count.
 */
using Privotec.Core;
using Privotec.Util;
using System;
using System.Linq;
using Jalsavan.Sdk.DiyArbitrage;

namespace Jalsavan.Sdk
{
    public class CodeDecimalHelper
    {
        /// <summary>
        /// 获取代码的小数位数
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static uint GetCodeDecimal(Privotec.Core.Security security)
        {
            // 扩展市场取市场规则；另外没有的市场或特殊的市场统一返回默认小数位数
            if (security.Market.IsDiyArbitrageMarket())
            {
                return DiyArbitrageContractManager.TryGetDiyArbitrageCodeDecimal(security);
            }
            var number = security.Code.ToString();
            // For option markets the exchange code, not the internal code, is what gets matched
            // against the prefix table below.
            if (security.Market.IsOption())
            {
                number = QuerySupport.GetExchangeCode(security);
            }
            if (security.Market == Privotec.Core.Markets.OptionStrategy)
            {
                return TryGetOptionStrategyCodeDecimal(security);
            }
            // 类似SSE.OPT::SSE.OPT这样的代码
            // 需要配置SSE.OPT_SH_OPTION
            // 如果找到了需要特殊处理的市场，就遍历这个市场下所有的配制，来比较，
            if (security.Market.Info == null)
            {
                return GetDefaultDecimal(security);
            }
            // A table key matches when it ends with "_" plus the market's OldID, or "_" plus the
            // market name when OldID is 0; only the first such key is used.
            var markKey = Privotec.Core.defaults_special_decimal.code_decimal.Keys.FirstOrDefault(p => p.ToString().EndsWith("_" + (security.Market.Info.OldID != 0 ? security.Market.Info.OldID.ToString() : security.Market.ToString())));
            if (markKey != null)
            {
                foreach (var item in Privotec.Core.defaults_special_decimal.code_decimal[markKey])
                {
                    // The first entry whose key is a prefix of the code wins, so overlapping
                    // prefixes depend on the table's enumeration order.
                    if (number.StartsWith(item.Key))
                    {
                        return item.Value;
                    }
                }
            }
            return GetDefaultDecimal(security);
        }

        public static uint GetDefaultDecimal(Privotec.Core.Security security)
        {
            if (security.Market.Info == null)
            {
                // Without market info there is nothing to look up, so 2 places are assumed.
                return 2;
            }
            var priceKey = Privotec.Core.defaults_special_decimal.price_decimal.Keys.FirstOrDefault(p => p.ToString().EndsWith("_" + (security.Market.Info.OldID != 0 ? security.Market.Info.OldID.ToString() : security.Market.ToString())));
            if (priceKey != null)
            {
                return Privotec.Core.defaults_special_decimal.price_decimal[priceKey];
            }
            return security.Market.Info.DecimalDigits;
        }

		public static uint TryGetOptionStrategyCodeDecimal(Privotec.Core.Security security)
		{
			try
			{
				// #V 550080177:10005207
				if (!string.IsNullOrEmpty(security.Code.ToString()))
				{
					var tempList = security.Code.ToString().Split(':');
					if (tempList.Length >= 2)
					{
						var baseMarket = tempList[0];
						var baseCode = tempList[1];
						var baseSecurity = new Privotec.Core.Security(baseMarket, baseCode);
						// Excluding OptionStrategy keeps the recursive GetCodeDecimal call from
						// coming back here; a code without ':' or with a non-option first part
						// falls through to 3.
						if (baseSecurity.Market != Markets.OptionStrategy && baseSecurity.Market.IsOption())
						{
							return GetCodeDecimal(baseSecurity);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Quote.LogError($"{nameof(CodeDecimalHelper)}.{nameof(TryGetOptionStrategyCodeDecimal)} Error:{ex.ToString()}");
			}

			return 3;
		}
    }
}
