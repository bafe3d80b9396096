/*
 * Looks up a security's name, trade code or display code through the ICodeDBAccessorService that
 * AppService resolves. The code lookups consult the service only for option and OTC fund
 * securities, plus arbitrage securities for display codes; other securities return their own code.
 * A lookup that finds nothing also falls back to the security's own code, while an exception gives
 * an empty string.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Interface.Rpc;
using Privotec.Util;
using System;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    public class CodeDBHelper
    {
        /// <summary>
        /// 提供给平台证券名称
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetSecurityName(string code)
        {
            // Gives the empty string rather than null when the service finds no model.
            var codeModel = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(code);
            if (codeModel != null)
            {
                return codeModel.Name;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据证券获取交易代码或显示代码
        /// </summary>
        /// <param name="security"></param>
        /// <param name="isDisplayCode"></param>
        /// <returns></returns>
        public async static Task<string> AsyncGetOptionCodeByKey(Security security, bool isDisplayCode = false)
        {
            // Runs the synchronous lookup on a thread-pool thread so callers can await it.
            return await Task.Run(() =>
            {
                if (isDisplayCode)
                {
                    return GetOptionDisplayCode(security);
                }
                else
                {
                    return GetOptionTradeCode(security);
                }
            });

        }

        private static string GetOptionTradeCode(Security security)
        {
            try
            {
                if (Security.IsNullOrBad(security))
                {
                    return "";
                }
                // Only options and OTC funds go to the service; any other security returns its
                // code directly.
                if (!security.Market.IsOption() && !security.IsOtcFund())
                {
                    return security.Code.ToString();
                }

                var optionSymbol = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(security.Code.ToString());
                if (optionSymbol != null)
                {
                    // The model's TradeCode is returned as stored, even if empty.
                    return optionSymbol.TradeCode;
                }

                return security.Code.ToString();
            }
            catch (Exception e)
            {
                // Any exception is logged and gives the empty string, the same result as a null or
                // bad security.
                APMLogger.AddQuoteExceptionAndLocal(e, "CodeDBHelper.GetOptionCodeByKey", "");
                return "";
            }
        }

        public static string GetOptionDisplayCode(Security security)
        {
            try
            {
                if (Security.IsNullOrBad(security))
                {
                    return "";
                }
                // Unlike the trade-code path, arbitrage markets are also looked up here.
                if (!security.Market.IsOption() && !security.IsOtcFund() && !security.Market.IsArbitrageMarket())
                {
                    return security.Code.ToString();
                }

                var optionSymbol = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(security.Code.ToString());
                if (optionSymbol != null)
                {
                    return optionSymbol.DisplayCode;
                }

                return security.Code.ToString();
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "CodeDBHelper.GetOptionCodeByKey", "");
                return "";
            }
        }
    }
}
