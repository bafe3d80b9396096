/*
 * Classifies securities by market and by patterns in the code string, to decide whether they are
 * filtered, blocked from ordering or replacement, and which kind of futures or fund they belong
 * to. The code patterns are substring tests for 7777, 8888 or 9999 anywhere, and suffix tests for
 * LX0 to LX3. The order check swaps a 9999 code for the current main contract through
 * MainContractClass, and an overload wraps that outcome as a result model. Level-2 rights are read
 * per exchange group from the current token's passport.
 */
using Privotec.Core;
using Privotec.Util;

namespace Jalsavan.Sdk;

/// <summary>
/// 证券相关帮助类
/// </summary>
public static class SecurityHelper
{
	/// <summary>
	/// 是否需要过滤
	/// </summary>
	/// <param name="security"></param>
	/// <returns></returns>
	public static bool IsNeedFilterSecurity(Security security)
	{
		// True for any code matching a pattern, or for any market that is neither China-only
		// futures nor a pro order option. For example, a futures code ending in 9999 is filtered.
		return security.Code.ToString().Contains("7777") ||
		       security.Code.ToString().Contains("8888") ||
		       security.Code.ToString().Contains("9999") ||
		       security.Code.ToString().EndsWith("LX0") ||
		       security.Code.ToString().EndsWith("LX1") ||
		       security.Code.ToString().EndsWith("LX2") ||
		       security.Code.ToString().EndsWith("LX3") ||
		       ((!security.Market.IsOnlyChinaFutures() && !security.Market.IsProOrderOption()));
	}

	//禁止增量期货下单，返回升级之后的主力合约
	public static bool IsForbidFutOrder(this Security security, out Security convertSecurity)
	{
		convertSecurity = security;
		// 9999 is not among the blocked patterns, so an allowed 9999 code reaches the swap below.
		// When no main contract is found, ordering is forbidden. Otherwise convertSecurity holds
		// the main contract, and the input security is used when there is no swap.
		var ret = IsForbidFutOrder(security, true, true, true, true);
		if (ret == false && security.Code.ToString().Contains("9999"))
		{
			convertSecurity = MainContractClass.Getinstance().GetMainSecurity(security);
			if (convertSecurity.IsNullOrBad())
			{
				return true;
			}
		}

		return ret;
	}

	/// <summary>
	/// The same check, with its outcome as a result: the code to order (the main contract for a
	/// 9999 code) when allowed, the reason when forbidden.
	/// </summary>
	public static bool IsForbidFutOrder(this Security security, out ResultModel<string> result)
	{
		bool forbidden = IsForbidFutOrder(security, out Security convertSecurity);
		// On success, Data is the code to order with; on a block, Message carries the reason and
		// Data is null.
		result = new ResultModel<string> { IsSuccess = !forbidden, Data = forbidden ? null : convertSecurity.Code.ToString(), Message = forbidden ? "该合约暂不支持下单" : string.Empty };
		return forbidden;
	}

	//是否禁止增量期货下单 配置方式
	public static bool IsForbidFutOrder(Security security, bool allowOption = true, bool allowArbitrage = true, bool allowStockOption = true, bool allowStock = true)
	{
		// Each allow flag, when true, lifts the block for its kind of market: the result stays
		// blocked only if the market is not that kind. For example, a pro order option market
		// starts out blocked because it is not China futures, and allowOption clears the block.
		bool forbidden = (!security.Market.IsOnlyChinaFutures()) || security.Code.ToString().Contains("7777") ||
		         security.Code.ToString().Contains("8888") ||
		         security.Code.ToString().EndsWith("LX0") ||
		         security.Code.ToString().EndsWith("LX1") ||
		         security.Code.ToString().EndsWith("LX2") ||
		         security.Code.ToString().EndsWith("LX3");

		forbidden = allowOption ? forbidden && !security.Market.IsProOrderOption() : forbidden;
		forbidden = allowArbitrage ? forbidden && !security.Market.IsArbitrageMarket() : forbidden;
		forbidden = allowStockOption ? forbidden && !security.Market.IsStockOption() : forbidden;
		forbidden = allowStock ? forbidden && !security.Market.IsStock() : forbidden;
		return forbidden;
	}

	/// <summary>
	/// 是否禁止替代
	/// </summary>
	/// <param name="security"></param>
	/// <returns></returns>
	public static bool IsForbidFutReplace(Security security)
	{
		// Replacement is blocked for any market that is not China futures, and for index futures
		// whose code ends in LX0 to LX3.
		return security.Market.IsOnlyChinaFutures() == false ||
		       (security.Market.IsIndexFuture() &&
		        (security.Code.ToString().EndsWith("LX0") ||
		         security.Code.ToString().EndsWith("LX1") ||
		         security.Code.ToString().EndsWith("LX2") ||
		         security.Code.ToString().EndsWith("LX3")));
	}

	/// <summary>
	/// 是否国内期货（自然日连续不带指数）
	/// 针对交易委托模块回写的，商品指数是自然日连续 那么在走下单接口时屏蔽
	/// </summary>
	/// <returns></returns>
	public static bool IsHomeFuturesWithoutIndex(Security security)
	{
		// Excludes codes containing 8888 and the commodity index market, even though both can
		// count as home futures.
		return security.Market.IsHomeFutures() &&
		       !security.Code.ToString().Contains("8888") &&
		       !security.Market.Equals(Markets.CommodityIndex);
	}

	/// <summary>
	/// 是否国债期货
	/// TF干股票会导致k线错乱，所以和IF一样删除股票信息
	/// </summary>
	/// <param name="security"></param>
	/// <returns></returns>
	public static bool IsTreasuryFuture(Security security)
	{
		if (security.IsNullOrBad())
			return false;
		// Index futures whose code starts with "T", while codes starting with "I" are stock index
		// futures.
		return security.Market == Markets.IndexFuture &&
		       security.Code.ToString().Substring(0, 1) == "T";
	}

	/// <summary>
	/// 是否股指期货
	/// </summary>
	/// <param name="security"></param>
	/// <returns></returns>
	public static bool IsStockIndexFuture(Security security)
	{
		if (security.IsNullOrBad())
			return false;
		return security.Market == Markets.IndexFuture &&
		       security.Code.ToString().Substring(0, 1) == "I";
	}

	/// <summary>
	/// 是否期货自定义指数
	/// 是期货并且合约代码包含以8888结尾
	/// </summary>
	/// <param name="security"></param>
	/// <returns></returns>
	public static bool IsFuturesDIYIndex(this Security security)
	{
		// The 8888 suffix counts on the listed exchanges, and for DaLianAvgFutures 8888 anywhere
		// in the code counts too.
		if (security.Market.IsOneOf(Markets.ZhengZhouFutures, Markets.GuangZhouFutures, Markets.ShangHaiFutures,
			    Markets.DaLianFutures, Markets.DaLianAvgFutures))
		{
			if (security.Code.ToString().EndsWith("8888"))
			{
				return true;
			}

			if (security.Market == Markets.DaLianAvgFutures)
			{
				if (security.Code.ToString().Contains("8888"))
					return true;
			}
		}

		return false;
	}

	//区分量化品种与ETF屏蔽有问题，下单请求时需要屏蔽
	//XSHG代表沪市，XSHE代表深市
	//ETF基金是市场（SHFUND、SZFUND）+代码（5X代表沪市、15代表深市），所以单makecode判断是不行的，还需要判断市场或者全部code的信息才行
	public static bool IsETFSecurity(Security security)
	{
		if (security.IsNullOrBad())
			return false;
		// A Shanghai fund counts when the code starts with 51, 58, 56 or 53, and a Shenzhen fund
		// when it starts with 15.
		var shFund = security.Market == Markets.ShanghaiFund &&
		             (security.Code.ToString().StartsWith("51") || security.Code.ToString().StartsWith("58")||
		              security.Code.ToString().StartsWith("56") || security.Code.ToString().StartsWith("53")
		              );
		var szFund = security.Market == Markets.ShenzhenFund && (security.Code.ToString().StartsWith("15")
		                                                        );


		return shFund | szFund;
	}

	/// <summary>
	/// 是否期货level2
	/// </summary>
	/// <param name="market"></param>
	/// <returns></returns>
	public static bool IsFurtureLevel2(Market market)
	{
		// Each exchange group needs both market membership and its passport flag. The first group
		// that matches returns true.
		if (market.IsOneOf(Markets.DaLianFutures, Markets.DaLianAvgFutures, Markets.DLOption, Markets.DLSOption,Markets.UDFM)
		    && NewProtocol.CurrentToken.AuthPassport.IsDLFutureLevel2)
		{
			return true;
		}

		if (market.IsOneOf(Markets.ZhengZhouFutures, Markets.ZZOption, Markets.ZZSOption,Markets.UZFM)
		    && NewProtocol.CurrentToken.AuthPassport.IsZZFutureLevel2)
		{
			return true;
		}

		if (market.IsOneOf(Markets.GuangZhouFutures, Markets.GZOption,Markets.UGAM) && NewProtocol.CurrentToken.AuthPassport.IsGZFutureLevel2)
		{
			return true;
		}

		if (market.IsOneOf(Markets.IndexFuture, Markets.IndexOption) && NewProtocol.CurrentToken.AuthPassport.IsIndexFutureLevel2)
		{
			return true;
		}


		return false;
	}
}
