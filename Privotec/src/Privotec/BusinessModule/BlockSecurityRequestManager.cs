/*
 * Builds the list of securities shown for a quote block and, when sort arguments are given, orders
 * and pages that list. GetSortSecuritiesByBlockid picks one source by block kind: the
 * recent-browsing list, the cached foreign futures, a stored block-stock list with a query
 * fallback, the industry related-securities request, a market list, a night block filtered from
 * its related market, or a generic sorted-collection request. Sorting takes one of three routes.
 * Fields accepted by IsLocalSortField are fetched in full and ordered in process by
 * HandleLocalSort, while forbidden fields on caller-supplied lists are only paged by
 * HandleForbidenSort. All other fields are sent to the data center as a sorted request. Several
 * paths write defaults back into the caller's SortArgs, and a data-center timeout is reported
 * through isTimeOut rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.MqApi;
using Privotec.Sdk;
using Privotec.Sdk.FuturePro;
using Privotec.Sdk.Internals;
using Privotec.Util;
using Jalsavan.Sdk;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Holds only static entry points; besides the static forbidSortField list it has no state, but
    /// some paths write into the shared ForeignFutures list or the caller's SortArgs.
    /// </summary>
    public class BlockSecurityRequestManager
    {
        /// <summary>
        /// 获取板块（不含自选，自选独立拆出）证券代码列表信息
        /// </summary>
        /// <param name="block"></param>
        /// <param name="sortArgs"></param>
        /// <param name="industryLinkSecurity"> 该参数仅在请求行业时有用 </param>
        /// <returns></returns>
        public static async Task<SortedSecurityReply> GetSortSecuritiesByBlockid(Block block, SortArgs sortArgs = null, Security industryLinkSecurity = null)
        {
            SortedSecurityReply sortedSecurityReply = new SortedSecurityReply();
            // These two blocks get an empty reply here; the watch list is served by
            // GetSortSelfSecurities and caller-held lists by GetSortLocalSecurities.
            if (block.Equals(Blocks.local_securities) || block.Equals(Blocks.my_favourite))
            {
                return sortedSecurityReply;
            }
            else if (block.Equals(Blocks.my_recent))
            //最近浏览
            {
                sortedSecurityReply = await GetSortRecentSecurities(sortArgs);
            }
            else if (block.Equals(Blocks.foreign_futures))
            //国外期货
            {
                sortedSecurityReply = await GetSortForeignSecurities(sortArgs);
            }
            else if (block.isBlockStockId())
            {
                //股票库
                sortedSecurityReply = await GetSortBlockStockSecurities(block, sortArgs);
            }
            else if (block.Equals(Blocks.industry_type))
            {
                sortedSecurityReply = await GetSortIndustrySecurities(sortArgs, industryLinkSecurity);
            }
            else if (block.isMarketBlock())
            {
                //特殊市场
                sortedSecurityReply = await GetSortMarketSecurities(block, sortArgs);
            }
            else if (block.isNightBlock() && Blocks.NightBlockDic.TryGetValue(block, out Block relatedMarket))
            //夜盘板块
            {
                // relatedMarket is the market mapped to this night block; a night block with no
                // entry in NightBlockDic skips this branch and reaches the generic block request
                // below.
                sortedSecurityReply = await GetSortNightBlockSecurities(relatedMarket, sortArgs);
            }
            else
            {
                sortedSecurityReply = await GetSortBlockSecurities(block, sortArgs);
            }
            // Normalises a null list to an empty one, so callers can enumerate the result without
            // a null check whichever branch produced it.
            if (sortedSecurityReply.securities == null)
            {
                sortedSecurityReply.securities = new List<Security>();
            }
            return sortedSecurityReply;
        }

        /// <summary>
        /// Fields that GetSortLocalSecurities never sorts on; a list sorted by one of them is only
        /// paged in its given order. QuoteFields.zero is included, so "no sort field" lands here
        /// too.
        /// </summary>
        private static List<Field> forbidSortField = new List<Field>() { QuoteFields.zero, QuoteFields.ETF_ZJZ, QuoteFields.IsEarningCYB };

        /// <summary>
        /// Loads the favourites and filters them by watch-list type. Futures keeps futures-self
        /// markets that are in the window's filter market set or whose code is in its special code
        /// set. Stock keeps every non-futures market, and any other type keeps the whole list.
        /// total is set before sorting, so an unsorted reply reports the full count.
        /// </summary>
        public static async Task<SortedSecurityReply> GetSortSelfSecurities(WatchListType type, String ownerWindowId, bool isDiyWidget, bool isFuturesSmallWindow, String hashCode, SortArgs sortArgs = null)
        {
            SortedSecurityReply reply = new SortedSecurityReply();

            var securities = await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();

            if (type == WatchListType.Futures)
            {
                var filterMarketSets = FuturesWatchListFilterManager.GetInstance().GetFilterMarketSets(ownerWindowId, isDiyWidget, hashCode, isFuturesSmallWindow);
                //这里读取单股票板块中的代码设置
                var specialCodeSets = FuturesWatchListFilterManager.GetInstance().GetSpecialCodeSet(ownerWindowId, isDiyWidget, hashCode, isFuturesSmallWindow);
                securities = securities.Where(f => f.Market.IsFuturesSelf() && (filterMarketSets.Contains(f.Market) || specialCodeSets.Contains(f.Code.ToString()))).ToList();
            }
            else if (type == WatchListType.Stock)
            {
                securities = securities.Where(f => !f.Market.IsFuturesSelf()).ToList();
            }

            reply.securities = securities;
            reply.total = securities.Count;
            // QuoteFields.zero means unsorted, so the favourites keep their stored order and no
            // request is made; an empty list also skips the request.
            if (sortArgs != null && !sortArgs.sort_by.Equals(QuoteFields.zero) && securities.Count > 0)
            {
                if (IsLocalSortField(sortArgs.sort_by))
                {
                    return await HandleLocalSort(securities, sortArgs);
                }
                // An Iwencai field with count 0 has count replaced by the list size so the request
                // covers every row; this writes into the caller's SortArgs object.
                if (sortArgs.sort_by is IwencaiField && sortArgs.count == 0)
                {
                    sortArgs.count = securities.Count;
                }
                var sortedRsp = await DataCenterWrap.RequestSortedSecuritiesV2(securities, sortArgs);
                // On timeout the reply still holds the unsorted, filtered list and its count, with
                // isTimeOut set.
                if (sortedRsp.IsTimeOutResponse())
                {
                    reply.isTimeOut = true;
                    return reply;
                }
                var mdata = new SortedCollectionReplyData(sortedRsp, sortArgs);
                reply.securities = mdata.securities;
                reply.total = mdata.total;
            }
            return reply;
        }

        /// <summary>
        /// Sorts a list the caller already holds. securities must not be null, since its Count is
        /// read on every path. With no sort arguments, the list is returned as is with total equal
        /// to its size.
        /// </summary>
        public static async Task<SortedSecurityReply> GetSortLocalSecurities(List<Security> securities, SortArgs gridSortArgs)
        {
            SortedSecurityReply reply = new SortedSecurityReply();

            if (gridSortArgs == null)
            {
                reply.securities = securities;
                reply.total = securities.Count;
                return reply;
            }
            else
            {
                // Unlike the watch-list path, there is no separate zero check: zero is in
                // forbidSortField, so an unsorted request is answered by paging. Iwencai fields
                // are also only paged here, never sent to the server.
                if (forbidSortField.Contains(gridSortArgs.sort_by) || gridSortArgs.sort_by is IwencaiField)
                {
                    return HandleForbidenSort(securities, gridSortArgs);
                }
                else if (IsLocalSortField(gridSortArgs.sort_by))
                {
                    return await HandleLocalSort(securities, gridSortArgs);
                }
                else
                {
                    var sortedRsp = await DataCenterWrap.RequestSortedSecuritiesV2(securities, gridSortArgs);
                    if (sortedRsp.IsTimeOutResponse())
                    {
                        reply.isTimeOut = true;
                        return reply;
                    }
                    var data = new SortedCollectionReplyData(sortedRsp, gridSortArgs);
                    reply.securities = data.securities;
                    reply.total = data.total;
                    return reply;
                }
            }
        }

        /// <summary>
        /// Copies the recent-browsing list from UserConfig into a new list, so later edits to the
        /// reply do not touch the config list.
        /// </summary>
        private static async Task<SortedSecurityReply> GetSortRecentSecurities(SortArgs sortArgs = null)
        {
            SortedSecurityReply reply = new SortedSecurityReply();
            List<Security> securities = new List<Security>(UserConfig.Current.securities);

            reply.securities = securities;
            reply.total = securities.Count;
            if (sortArgs != null && securities.Count > 0 && !sortArgs.sort_by.Equals(QuoteFields.zero))
            {
                if (IsLocalSortField(sortArgs.sort_by))
                {
                    return await HandleLocalSort(securities, sortArgs);
                }
                var sortedRsp = await DataCenterWrap.RequestSortedSecuritiesV2(securities, sortArgs);
                var mdata = new SortedCollectionReplyData(sortedRsp, sortArgs);
                // A timeout does not return early here: the flag is set and the reply is still
                // filled from whatever SortedCollectionReplyData parsed from the response.
                reply.isTimeOut = sortedRsp.IsTimeOutResponse();
                reply.securities = mdata.securities;
                reply.total = mdata.total;
            }
            return reply;
        }

        private static async Task<SortedSecurityReply> GetSortForeignSecurities(SortArgs sortArgs = null)
        {
            SortedSecurityReply reply = new SortedSecurityReply();
            // The foreign futures list is loaded once into the static
            // ForeignFutures.ForeignSecuritiesList and reused while it is non-empty; an empty load
            // result is fetched again on the next call. After ConfigureAwait(false), the rest of
            // the method may continue off the caller's context.
            if (ForeignFutures.ForeignSecuritiesList.Count == 0)
            {
                ForeignFutures.ForeignSecuritiesList = await ForeignFutures.GetForeignFutures().ConfigureAwait(false);
            }
            //国外期货是本地数据,暂时先全量处理
            var securities = ForeignFutures.ForeignSecuritiesList;
            // The reply holds the shared static list itself, not a copy.
            reply.securities = securities;
            reply.total = securities.Count;
            if (sortArgs != null && securities.Count > 0 && !sortArgs.sort_by.Equals(QuoteFields.zero))
            {
                if (IsLocalSortField(sortArgs.sort_by))
                {
                    return await HandleLocalSort(securities, sortArgs);
                }
                var sortedRsp = await DataCenterWrap.RequestSortedSecuritiesV2(securities, sortArgs);
                var mdata = new SortedCollectionReplyData(sortedRsp, sortArgs);
                reply.isTimeOut = sortedRsp.IsTimeOutResponse();
                reply.securities = mdata.securities;
                reply.total = mdata.total;
            }
            return reply;
        }

        private static async Task<SortedSecurityReply> GetSortBlockStockSecurities(Block block, SortArgs sortArgs = null)
        {
            SortedSecurityReply reply = new SortedSecurityReply();
            // Reads the stored list for this block id and drops null or bad entries.
            List<Security> securities = BlockStockManager.current.GetBlockSecurities(block.id);
            securities = securities.Where(code => !Security.IsNullOrBad(code)).ToList();
            //容错措施，处理部分机器上存储该文件失败的场景
            if(securities.Count == 0)
            {
                // Fallback when the stored list is empty: GetBlockXn gives a query string for the
                // block, and HandleSecuritiesFromWencaiAsync resolves it to securities over HTTP.
                // An empty string leaves the list empty.
                string parse = BlockStockManager.current.GetBlockXn(block.id);
                if (!string.IsNullOrEmpty(parse))
                {
                    securities = await HandleSecuritiesFromWencaiAsync(parse);
                }
            }
            reply.securities = securities == null ? new List<Security>(): securities;

            reply.total = reply.securities.Count;
            // An empty list returns a reply with total 0 and skips sorting.
            if (securities.Count <= 0)
            {
                return reply;
            }
            if (sortArgs != null && !sortArgs.sort_by.Equals(QuoteFields.zero))
            {
                if (IsLocalSortField(sortArgs.sort_by))
                {
                    return await HandleLocalSort(securities, sortArgs);
                }
                // Same count rule as the watch-list path: count 0 on an Iwencai field becomes the
                // list size, written into the caller's SortArgs.
                if (sortArgs.sort_by is IwencaiField && sortArgs.count == 0)
                {
                    sortArgs.count = securities.Count;
                }
                var sortedRsp = await DataCenterWrap.RequestSortedSecuritiesV2(securities, sortArgs);
                reply.isTimeOut = sortedRsp.IsTimeOutResponse();
                // On timeout the reply keeps the unsorted list and its count; only a reply that
                // did not time out is replaced by the sorted page.
                if (!reply.isTimeOut)
                {
                    var mdata = new SortedCollectionReplyData(sortedRsp, sortArgs);
                    reply.securities = mdata.securities;
                    reply.total = mdata.total;
                }
                return reply;
            }
            return reply;
        }

        private static async Task<SortedSecurityReply> GetSortIndustrySecurities(SortArgs sortArgs = null, Security industryLinkSecurity = null)
        {
            SortedSecurityReply reply = new SortedSecurityReply();
            //行业板块该参数非必须，做一层保险
            if (Security.IsNullOrBad(industryLinkSecurity))
            {
                industryLinkSecurity = Security.BadSecurity;
            }
            //注意对行业板块的特殊请求处理，该协议暂不支持排序
            if (sortArgs == null || (sortArgs != null && sortArgs.sort_by.Equals(QuoteFields.zero)))
            {
                var rsp = await DataCenterWrap.RequestRelatedSecuritiesV2(industryLinkSecurity, 0, 0, QuoteFields.full_code, SortOrder.Descending);

                if (rsp.IsTimeOutResponse)
                {
                    reply.isTimeOut = true;
                    return reply;
                }
                var mdata = new SortedCollectionReplyData(rsp);
                reply.securities = mdata.securities;
                reply.total = mdata.total;
            }
            else
            {
                if (sortArgs.sort_by is IwencaiField)
                {
                    // An Iwencai field takes two requests. The first fetches every related
                    // security by full code in the requested order. The second sends that list to
                    // the sorted request. total comes from the first reply (all related rows) and
                    // securities from the second (the sorted page).
                    var rsp = await DataCenterWrap.RequestRelatedSecuritiesV2(industryLinkSecurity, 0, 0, QuoteFields.full_code, sortArgs.order);

                    if (rsp.IsTimeOutResponse)
                    {
                        reply.isTimeOut = true;
                        return reply;
                    }
                    var replyData = new SortedCollectionReplyData(rsp);
                    // No related securities returns an empty reply without a timeout flag and
                    // without the second request.
                    if(replyData.securities.Count == 0)
                    {
                        return reply;
                    }
                    var new_rsp = await DataCenterWrap.RequestSortedSecuritiesV2(replyData.securities, sortArgs);

                    if (new_rsp.IsTimeOutResponse())
                    {
                        reply.isTimeOut = true;
                        return reply;
                    }
                    var sortedData = new SortedCollectionReplyData(new_rsp, sortArgs);
                    reply.total = replyData.total;
                    reply.securities = sortedData.securities;
                }
                else
                {
                    if (IsLocalSortField(sortArgs.sort_by))
                    {
                        // A locally sorted field fetches all related rows (begin 0, count 0) and
                        // orders them in process through HandleLocalSort.
                        var rsp = await DataCenterWrap.RequestRelatedSecuritiesV2(industryLinkSecurity, 0, 0, sortArgs.sort_by as QuoteField, sortArgs.order);

                        if (rsp.IsTimeOutResponse)
                        {
                            reply.isTimeOut = true;
                            return reply;
                        }
                        var data = new SortedCollectionReplyData(rsp);
                        return await HandleLocalSort(data.securities, sortArgs);
                    }
                    else
                    {
                        // Any other field is paged by the server using begin, with count narrowed
                        // to short as the request takes it.
                        var new_rsp = await DataCenterWrap.RequestRelatedSecuritiesV2(industryLinkSecurity, sortArgs.begin, (short)sortArgs.count, sortArgs.sort_by as QuoteField, sortArgs.order);

                        if (new_rsp.IsTimeOutResponse)
                        {
                            reply.isTimeOut = true;
                            return reply;
                        }
                        var data = new SortedCollectionReplyData(new_rsp);
                        reply.securities = data.securities;
                        reply.total = data.total;
                    }
                }
            }
            return reply;
        }

        private static async Task<SortedSecurityReply> GetSortMarketSecurities(Block block, SortArgs sortArgs = null)
        {
            SortedSecurityReply reply = new SortedSecurityReply();
            // A market block needs sort arguments; without them a fatal log is written and an
            // empty reply returned.
            if (sortArgs == null)
            {
                LogHelper.Quote.LogFatal("error: block为需要市场请求的block时，排序参数必须不能为null！！！！！！");
                return reply;
            }
            Market market = block.TryGetBlockMarket();
            if (market == null)
            {
                LogHelper.Quote.LogFatal("error: market不能为null！！！！！！");
                return reply;
            }
            // No sort field defaults to full code ascending, written into the SortArgs passed in.
            // For night blocks that object is a copy, so the caller's arguments stay unchanged.
            if (sortArgs.sort_by.Equals(QuoteFields.zero))
            {
                sortArgs.sort_by = QuoteFields.full_code;
                sortArgs.order = SortOrder.Ascending;
            }
            if (IsLocalSortField(sortArgs.sort_by))
            {
                // begin 0 and count 0 request the whole market so HandleLocalSort can order and
                // page every row.
                var fullRsp = await DataCenterWrap.RequestMarketSecurityListV2(market, 0, 0, sortArgs.sort_by, sortArgs.order);
                AddRequestBlockLog("GetSortSecuritiesByBlockid", block, fullRsp);
                if (fullRsp.IsTimeOutResponse)
                {
                    reply.isTimeOut = true;
                    return reply;
                }
                var fullData = new MarketListReplyData(fullRsp);
                return await HandleLocalSort(fullData.securities, sortArgs);
            }
            var rsp = await DataCenterWrap.RequestMarketSecurityListV2(market, sortArgs.begin, (short)sortArgs.count, sortArgs.sort_by, sortArgs.order);
            AddRequestBlockLog("GetSortSecuritiesByBlockid", block, rsp);
            if (rsp.IsTimeOutResponse)
            {
                reply.isTimeOut = true;
                return reply;
            }
            var data = new MarketListReplyData(rsp);
            reply.securities = data.securities;
            // total is the total_count of the market reply rather than the length of this page.
            reply.total = data.total_count;
            return reply;
        }

        private static async Task<SortedSecurityReply> GetSortNightBlockSecurities(Block block, SortArgs sortArgs = null)
        {
            // The copy drops begin and count so the whole related market is fetched. Paging is
            // applied after the night-trading filter, because a server page could hold contracts
            // the filter removes. Null sortArgs passes through, and GetSortMarketSecurities then
            // logs and returns an empty reply.
            var new_sortArgs = sortArgs != null ? new SortArgs(0, 0, sortArgs.order, sortArgs.sort_by) : sortArgs;
            SortedSecurityReply reply = await GetSortMarketSecurities(block, new_sortArgs);
            if (sortArgs != null)
            {
                // VarietyInfos is read right after this call, so the variety table must be
                // initialised first.
                await VarietyManager.InitVariety();
                // Keeps securities whose variety code, taken from the code by Code_F, is known and
                // marked IsNightTrading; unknown varieties are dropped, and Distinct removes
                // repeated entries.
                reply.securities = reply.securities.Where(security =>
                {
                    var variety_code = new Code_F(security.Code.ToString()).GetVarietyCode();
                    if (VarietyManager.VarietyInfos.TryGetValue(variety_code, out VarietyInfo variety))
                    {
                        return variety.IsNightTrading;
                    }
                    return false;
                }).Distinct().ToList();
                reply.total = reply.securities.Count;
                // The requested page is cut out when begin falls inside the filtered list and
                // count is non-zero, shortened to the rows that remain; otherwise the whole
                // filtered list is returned. With 50 left, begin 40 and count 20, rows 40 to 49
                // come back.
                if (sortArgs.begin < reply.total && sortArgs.count != 0)
                {
                    reply.securities = reply.securities.GetRange(sortArgs.begin, Math.Min(sortArgs.count, reply.total - sortArgs.begin));
                }
            }
            return reply;
        }

        /// <summary>
        /// Generic block path, paged and sorted by the server through RequestSortedCollectionV2 on
        /// the block id. Missing SortArgs logs a fatal error and returns an empty reply, and a zero
        /// sort field defaults to full code ascending in the caller's object.
        /// </summary>
        private static async Task<SortedSecurityReply> GetSortBlockSecurities(Block block, SortArgs sortArgs = null)
        {
            SortedSecurityReply reply = new SortedSecurityReply();
            if (sortArgs == null)
            {
                LogHelper.Quote.LogFatal("error: block为需要板块请求的block时，排序参数必须不能为null！！！！！！");
                return reply;
            }
            if (sortArgs.sort_by.Equals(QuoteFields.zero))
            {
                sortArgs.sort_by = QuoteFields.full_code;
                sortArgs.order = SortOrder.Ascending;
            }
            if (IsLocalSortField(sortArgs.sort_by))
            {
                // A locally sorted field asks for the whole block with a new zero begin/count
                // SortArgs, leaving the caller's paging intact for HandleLocalSort.
                var sortArgs_zero = new SortArgs(0, 0, sortArgs.order, sortArgs.sort_by);
                var fullRsp = await DataCenterWrap.RequestSortedCollectionV2(block.id, sortArgs_zero);
                AddRequestBlockLog("GetSortSecuritiesByBlockid", block, fullRsp);
                if (fullRsp.IsTimeOutResponse)
                {
                    reply.isTimeOut = true;
                    return reply;
                }
                var fullData = new SortedCollectionReplyData(fullRsp, sortArgs);
                return await HandleLocalSort(fullData.securities, sortArgs);
            }
            var rsp = await DataCenterWrap.RequestSortedCollectionV2(block.id, sortArgs);
            AddRequestBlockLog("GetSortSecuritiesByBlockid", block, rsp);
            if (rsp.IsTimeOutResponse)
            {
                reply.isTimeOut = true;
                return reply;
            }
            var data = new SortedCollectionReplyData(rsp, sortArgs);
            reply.securities = data.securities;
            reply.total = data.total;
            return reply;
        }

        /// <summary>
        /// Resolves a query string to securities through an HTTP GET with a 4000 timeout; the query
        /// text is inserted into the request as given. The JSON reply must carry errorcode "0",
        /// otherwise an empty list is returned. Any parse failure is rethrown.
        /// </summary>
        private static async Task<List<Security>> HandleSecuritiesFromWencaiAsync(string IwencaiParse)
        {
            if (String.IsNullOrEmpty(IwencaiParse))
            {
                return new List<Security>();
            }
            string url = string.Format("http://zx.stockquery.example/i/index/index/app/19/?num=600&query={0}&stock_suffix=number", IwencaiParse);
            string result = await HttpHelper.HttpGetStringAsync(url,
                "application/x-www-form-urlencoded", 4000);
            try
            {
                var response = JsonHelper.GetJObjectByString(result);
                var res = response["result"];
                if (response["errorcode"].ToString() != "0")
                {
                    return new List<Security>();
                }
                var data = res["data"];
                var list = new List<Security>();
                // Each item of result.data is split at '.': the first part is used as the code and
                // the second is parsed with Market.ParseFromOldID as the market. Items with no dot
                // are skipped.
                foreach (var securityItem in data.AsArray())
                {
                    var singleCode = securityItem.ToString().Split('.');
                    if (singleCode.Length >= 2)
                    {
                        list.Add(new Security(Market.ParseFromOldID(singleCode[1]).ToString(), singleCode[0]));
                    }
                }
                return list.Count == 0 ? new List<Security>() : list;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Orders securities in process. It fetches the realtime value of the single sort field for
        /// every security, then hands those values to good_future_compare_data.instance.OrderBy on
        /// a worker thread. sort_by must be a QuoteField, since it is cast with "as" for both the
        /// request and the parse. On timeout, the reply is empty with isTimeOut set.
        /// </summary>
        private static async Task<SortedSecurityReply> HandleLocalSort(List<Security> securities, SortArgs sortArgs)
        {
            SortedSecurityReply reply = new SortedSecurityReply();
            if (securities == null)
            {
                securities = new List<Security>();
            }

            var rsp_v2 = await DataCenterWrap.RequestRealtimeV2(securities, new List<QuoteField> { sortArgs.sort_by as QuoteField });
            if (rsp_v2.IsTimeOutResponse())
            {
                reply.isTimeOut = rsp_v2.IsTimeOutResponse();
                return reply;
            }
            var res = await Task.Run(() =>
            {
                RealtimeReplyData data = new RealtimeReplyData(rsp_v2, new List<QuoteField> { sortArgs.sort_by as QuoteField });
                // For futures_price_diff, three fixed securities are removed from the values
                // before ordering, so they never appear in the sorted result.
                if (sortArgs.sort_by.Equals(QuoteFields.futures_price_diff) && data.data != null && data.data.Count > 0)
                {
                    data.data.Remove(Security.FromString("USHI1B0016"));
                    data.data.Remove(Security.FromString("USHI1B0905"));
                    data.data.Remove(Security.FromString("USZI399300"));
                }
                // begin 0 and count 0 mean the whole list: with 30 securities the arguments become
                // begin 0 and count 30. A new SortArgs is assigned to the local variable, so the
                // caller's object is not changed.
                if (sortArgs.count == 0 && sortArgs.begin == 0)
                {
                    sortArgs = new SortArgs(sortArgs.begin, securities.Count, sortArgs.order, sortArgs.sort_by);
                }
                OrderedResult orderedResult = good_future_compare_data.instance.OrderBy(data.data, sortArgs);
                return orderedResult;

            });
            // Securities and Total come from the OrderedResult; a null list is replaced with an
            // empty one.
            reply.securities = res.Securities;
            reply.total = res.Total;
            if (reply.securities == null)
            {
                reply.securities = new List<Security>();
            }
            return reply;
        }

        /// <summary>
        /// Pages a list without reordering it, for fields that are not sorted. It uses the same
        /// begin 0 and count 0 rule as HandleLocalSort, with a local copy of the arguments.
        /// </summary>
        private static SortedSecurityReply HandleForbidenSort(List<Security> securities, SortArgs sortArgs)
        {
            SortedSecurityReply reply = new SortedSecurityReply();
            if (sortArgs.count == 0 && sortArgs.begin == 0)
            {
                sortArgs = new SortArgs(sortArgs.begin, securities.Count, sortArgs.order, sortArgs.sort_by);
            }
            // begin at or beyond the end of the list leaves the reply empty with total 0. For 10
            // items with begin 8 and count 5, items 8 and 9 are returned and total is 10, the list
            // size rather than the page size.
            int remainingLength = securities.Count - sortArgs.begin;
            if (remainingLength > 0)
            {
                var securities_get = securities.GetRange(sortArgs.begin, Math.Min(remainingLength, Math.Min(sortArgs.count, securities.Count)));
                reply.securities = securities_get;
                reply.total = securities.Count;
            }

            if (reply.securities == null)
            {
                reply.securities = new List<Security>();
            }
            return reply;
        }

        /// <summary>
        /// Fields in this list are ordered in process by HandleLocalSort after fetching the full
        /// list, instead of by the server. There are twelve fields in all. Adding one here sends
        /// every sorting path in this class through the full fetch and local sort for that field.
        /// </summary>
        public static bool IsLocalSortField(Field sortField)
        {
            if (sortField.Equals(QuoteFields.position_increase_daily) ||
                sortField.Equals(QuoteFields.futures_price_diff) ||
                sortField.Equals(QuoteFields.rise_amount) ||
                sortField.Equals(QuoteFields.futures_rise_amount) ||
                sortField.Equals(QuoteFields.rise_amount_byOpen) ||
                sortField.Equals(QuoteFields.rise_amount_byPreClose) ||
                sortField.Equals(QuoteFields.rise_percentage) ||
                sortField.Equals(QuoteFields.futures_rise_percentage) ||
                sortField.Equals(QuoteFields.rise_percentage_byOpen) ||
                sortField.Equals(QuoteFields.rise_percentage_byPreClose) ||
                sortField.Equals(QuoteFields.futures_base_diff) ||
                sortField.Equals(QuoteFields.futures_spot_price))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records a failed block request. A timeout is logged as RequestDelay and returns, so it
        /// is logged only once. A bad response is logged as RequestEmpty. Both entries carry the V2
        /// address from TraceIDControl, and a good response logs nothing.
        /// </summary>
        private static void AddRequestBlockLog(string method, Block block, DataResponseV2 rsp)
        {
            if (rsp.IsTimeOutResponse)
            {
                APMBussinessLog.BlockFaild("BlockDelay", TraceCodeType.RequestDelay, method, block, TraceIDControl.instance.GetV2Ip());
                return;
            }
            if (rsp.IsBad)
            {
                // 数据传送中断
                APMBussinessLog.BlockFaild("BlockDelay", TraceCodeType.RequestEmpty, method, block, TraceIDControl.instance.GetV2Ip());
            }
        }

    }

    /// <summary>
    /// Result of every path above. securities starts as an empty list. total can exceed
    /// securities.Count when only one page was returned. isTimeOut marks a data-center timeout, in
    /// which case securities is either empty or the unsorted list, depending on the path.
    /// </summary>
    public class SortedSecurityReply
    {
        public List<Security> securities = new List<Security>();
        public int total;
        public bool isTimeOut;
    }
}
