/*
 * Maps a security to a related index by its market, with one method returning the index Security
 * from releated_securites and the other its Chinese display name. Both methods test the markets in
 * the same order and must be changed together to stay in step. Shenzhen markets are split by code
 * prefix, and any market not listed, Shanghai included, falls through to the Shanghai index.
 */
using Privotec.Core;
using System;

namespace Privotec.BusinessModule
{
    public class releted_security_manager
    {
        /// <summary>
        /// Markets are tested in a fixed order and the first match wins, so a market that appears
        /// in two lists would take the earlier branch.
        /// </summary>
        public static Security get_releated_security(Security src)
        {
            if(src.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShenzhenBond, Markets.ShenzhenFund, Markets.ShenzhenIndex))
            {
                // IndexOf("300") == 0 means the code starts with 300. For example, Shenzhen code
                // 300750 maps to sz_cyb_market, while 000001 or 002300 map to sz_index because
                // their 300 is not at the start.
                if (src.Code.ToString().IndexOf("300") == 0)
                {
                    return Privotec.Core.releated_securites.sz_cyb_market;
                }
                else
                {
                    return Privotec.Core.releated_securites.sz_index;
                }
            }
            else if (src.Market.IsOneOf(Markets.UsaAmes, Markets.UsaIndex, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse))
            {
                return Privotec.Core.releated_securites.usa_index;
            }
            else if (src.Market.IsOneOfHongkong())
            {
                return Privotec.Core.releated_securites.hongkong_index;
            }
            else if (src.Market.IsOneOf(Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardT))
            {
                return Privotec.Core.releated_securites.three_board_make_market_index;
            }
            else if (src.Market.IsOneOf(Markets.UKQBYG))
            {
                return Privotec.Core.releated_securites.uk_market_index;
            }
            else
            {
                // Any market not listed above, including unknown ones, ends here, so this method
                // never returns null by itself.
                return Privotec.Core.releated_securites.sh_index;
            }
        }
        /// <summary>
        /// 找到关联指数
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static string get_releated_security_name(Security src)
        {
            // Uses the same branch order and prefix test as get_releated_security and returns the
            // display name for each case, so a branch added there needs a matching branch here.
            if (src.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShenzhenBond, Markets.ShenzhenFund, Markets.ShenzhenIndex))
            {
                if (src.Code.ToString().IndexOf("300") == 0)
                {
                    return "创业板指";
                }
                else
                {
                    return "深证成指";
                }
            }
            else if (src.Market.IsOneOf(Markets.UsaAmes, Markets.UsaIndex, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse))
            {
                return "道琼斯指数";
            }
            else if (src.Market.IsOneOfHongkong())
            {
                return "恒生指数";
            }
            else if (src.Market.IsOneOf(Markets.NewThreeBoardA, Markets.NewThreeBoardB, Markets.NewThreeBoardT))
            {
                return "三板做市";
            }
            else if (src.Market.IsOneOf(Markets.UKQBYG))
            {
                return "伦敦金融时报100指数";
            }
            else
            {
                return "上证指数";
            }
        }
    }

}
