/*
 * Holds the string names of application pages and maps a subset of them to numeric indexes and
 * back. An event-args type carrying a source string is declared alongside.
 */
using System.Collections.Generic;
using Privotec.Api.Web.JalsavanCloud;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    public static class PageNames
    {
        public static readonly string FavouritesPage = "FavouritesPage"; //自选股
        public static readonly string ChineseMarketPage = "ChineseMarketPage"; //A股
        public static readonly string QuotationPage = "QuotationPage"; //商品
        public static readonly string IwencaiPage = "Iwencai_page"; //问财
        public static readonly string GlobalMarketPage = "GlobalMarketPage"; //全球视角
        public static readonly string InfoPage = "InfoPage"; //资讯
        public static readonly string TradeDetailPage = "TradeDetailPage"; //明细档数
        public static readonly string PriceVolumeDistribution = "PriceVolumeDistribution"; //分笔成交分布
        public static readonly string MultiStockPage = "MultiStockPage"; //批量管理
        public static readonly string FuturesPage = "FuturesPage"; //期货
        public static readonly string OptionPage = "OptionPage"; //期权
        public static readonly string SuperTradePage = "SuperTradePage"; //条件单
        public static readonly string test_page = "Test";
        public static readonly string HkPage = "HkPage";
        public static readonly string UsaPage = "UsaPage";
        public static readonly string NewThreeBoardPage = "NewThreeBoardPage";
        public static readonly string ShangHaiGoldPage = "ShangHaiGoldPage";
        public static readonly string ForeignExchangePage = "ForeignExchangePage";
        public static readonly string UkPage = "UkPage";
        public static readonly string OuterDisePage = "OuterDisePage";
        public static readonly string TradePage = "TransactionPage";
        public static readonly string SmartTradePage = "SmartTransactionPage";
        public static readonly string FundPage = "FundPage";
        public static readonly string FuturesDiyPage = "FuturesDiyPage";
        public static readonly string ArbitragePage = "ArbitragePage";
        public static readonly string GlobalPage = "GlobalPage";
        public static readonly string MiddlePlatformAdvertisement = "MiddlePlatformAdvertisement";

        /// <summary>
        /// The order defines the indexes: FavouritesPage is 0, QuotationPage 1, and so on up to
        /// FuturesDiyPage at 11. Inserting or reordering entries changes the index of every later
        /// page.
        /// </summary>
        static List<string> _listPages = new List<string>
	    {
	        FavouritesPage,QuotationPage,FuturesPage,OptionPage,ArbitragePage,OuterDisePage,ForeignExchangePage,ShangHaiGoldPage,ChineseMarketPage,GlobalMarketPage,InfoPage,FuturesDiyPage
	    };

        /// <summary>
        /// 根据页面名称获取页面索引
        /// </summary>
        public static int GetPageIndex(string pageName)
        {
            // Returns -1 for a name not in the list, such as TradePage, and the match is
            // case-sensitive.
            return _listPages.IndexOf(pageName);
        }

        /// <summary>
        /// 根据页面索引获取页面
        /// </summary>
        public static string GetPageName(int pageIndex)
        {
            // Any out-of-range index, including the -1 from GetPageIndex, falls back to
            // FavouritesPage. So a name-to-index-to-name round trip for an unlisted page returns
            // FavouritesPage.
            if (pageIndex < 0 || pageIndex >= _listPages.Count)
            {
                return FavouritesPage;
            }
            return _listPages[pageIndex];
        }
    }

    /// <summary>
    /// Event data whose only payload is the From string.
    /// </summary>
    public class CbasEventArgs : System.EventArgs
    {
        public string From { get; set; }
    }
}
