/*
 * Loads a JSON list of bond-to-stock relations from the info server and keeps the rows whose
 * maturity has not passed. It indexes them both ways, stock to bond and bond to stock.
 * GetStockList fills the maps and lists on its first call that yields data, then raises
 * ReceiveDataChanged on the UI dispatcher. IsLinkedSecurity and GetLinkedSecurity read the maps
 * under the same lock and find nothing until that load has run. Clear resets everything, so the
 * next GetStockList requests the file again.
 */
using Privotec.Core;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Privotec.BusinessModule
{
    //可转债-主体关联
    public class BondLinkStock
    {
        /// <summary>
        /// Raised with null args after DealWithData has run, even when the load produced no links.
        /// </summary>
        public event stocklist_changed_handler ReceiveDataChanged;
        /// <summary>
        /// Keyed by bond, with each value's security being the linked stock; derived from
        /// StockToBondMap after parsing.
        /// </summary>
        private Dictionary<Security, LinkData> BondToStockMap = new Dictionary<Security, LinkData>();
        /// <summary>
        /// Keyed by stock, with each value's security being the single bond kept for it.
        /// </summary>
        private Dictionary<Security, LinkData> StockToBondMap = new Dictionary<Security, LinkData>();

        private List<Security> BondSecurites = new List<Security>();
        private List<Security> StockSecurites = new List<Security>();

        /// <summary>
        /// Held while DealWithData fills the collections and while the lookup methods read them.
        /// </summary>
        object _async = new object();
        public static BondLinkStock instance = new BondLinkStock();

        private BondLinkStock() { }

        public async Task<List<Security>> GetStockList()
        {
            // Fast path without the lock. An empty result leaves the list empty, so every later
            // call fetches the file again.
            if (StockSecurites.Count > 0)
                return StockSecurites;

            var json = await Jalsavan.Sdk.DataCenterWrap.RequestInfoServerFileV2(@"zx/stockdebt/relation.json");
            InfoServerFileReplyData data = new InfoServerFileReplyData(json);
            lock (_async)
            {
                // Checked again because concurrent callers can all pass the first check and await
                // the request. Only the first to enter parses; the rest return its list without
                // raising the event.
                if (StockSecurites.Count > 0)
                    return StockSecurites;
                DealWithData(data.data);
            }
            if (ReceiveDataChanged != null)
            {
                // Invoke blocks until the handlers have run on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.ReceiveDataChanged(this, null);
                });
            }

            return StockSecurites;
        }

        /// <summary>
        /// Runs under _async. It builds StockToBondMap row by row, then derives BondToStockMap and
        /// both lists from it. A row with a missing field or an unparsable date or price is dropped
        /// by the inner catch. A failure outside the rows, such as a root that is not an array,
        /// ends parsing silently.
        /// </summary>
        private void DealWithData(string data)
        {
            try
            {
                JsonArray jsonArray = JsonNode.Parse(data)?.AsArray();
                // Maturity is compared with server time, not the local clock.
                DateTime today = DateTimeService.ServerTime;
                foreach (JsonNode j in jsonArray)
                {
                    try
                    {
                        String SSR = j["SSR"].ToString();
                        String zqdqr = j["DQR"].ToString();
                        DateTime zqdqrDate = Convert.ToDateTime(zqdqr);
                        String majorPrice = j["ZGJ"].ToString();
                        // An empty DQR has already thrown in Convert.ToDateTime above and been
                        // dropped by the catch.
                        if (majorPrice == "" || SSR == "" || zqdqr == "" || zqdqrDate < today)
                            continue;
                        DateTime ssrDate = Convert.ToDateTime(SSR);
                        String bondCode = j["BONDCODE"].ToString();
                        String stockCode = j["STOCKCODE"].ToString();
                        String bond_market = j["BONDMARKET"].ToString();
                        String stock_market = j["MARKETCODE"].ToString();
                        double price = double.Parse(majorPrice);
                        Security bondsecurity = new Security(Market.Parse(bond_market), bondCode);
                        Security stock_security = new Security(stock_market, stockCode);
                        LinkData bondData = new LinkData(bondsecurity, price, ssrDate);
                        // Keeps one bond per stock, the one with the later SSR date. If bond A
                        // (date d1) comes before bond B (later date d2), B replaces A. In the
                        // reverse order, A reaches Add with a duplicate key, which throws, and the
                        // inner catch drops A.
                        if (StockToBondMap.ContainsKey(stock_security) && StockToBondMap[stock_security].SSRTime < ssrDate)
                        {
                            StockToBondMap[stock_security] = bondData;
                        }
                        else
                        {
                            StockToBondMap.Add(stock_security, bondData);
                        }
                    }
                    catch
                    {
                    }
                }
                foreach (KeyValuePair<Security, LinkData> pair in StockToBondMap)
                {
                    // Same price and SSR date, but pointing at the stock, so each direction yields
                    // the other side of the pair.
                    LinkData bondLink = new LinkData(pair.Key, pair.Value.ZGJG, pair.Value.SSRTime);
                    BondToStockMap[pair.Value.security] = bondLink;
                    BondSecurites.Add(pair.Value.security);
                    StockSecurites.Add(pair.Key);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Any market that is neither a bond market nor a Shanghai/Shenzhen A-share market returns
        /// false.
        /// </summary>
        public bool IsLinkedSecurity(Security security)
        {
            lock (_async)
            {
                LinkData linkData;
                if (security.Market.IsOneofBonds())
                {
                    return BondToStockMap.TryGetValue(security, out linkData);
                }
                else if (security.Market.IsOneOfShanghaiShenzhenStockA())
                {
                    return StockToBondMap.TryGetValue(security, out linkData);
                }

            }
            return false;
        }

        /// <summary>
        /// For any other market the new LinkData is returned as is: BadSecurity and price 0.
        /// </summary>
        public LinkData GetLinkedSecurity(Security security)
        {
            LinkData linkData = new LinkData();
            lock (_async)
            {
                if (security.Market.IsOneofBonds())
                {
                    // When no link exists, TryGetValue sets linkData to null, so callers can get null
                    // back instead of an empty LinkData.
                    BondToStockMap.TryGetValue(security, out linkData);
                }
                else if (security.Market.IsOneOfShanghaiShenzhenStockA())
                {
                    StockToBondMap.TryGetValue(security, out linkData);
                }

            }
            return linkData;
        }
        public void Clear()
        {
            StockSecurites.Clear();
            StockToBondMap.Clear();
            BondSecurites.Clear();
            BondToStockMap.Clear();
        }
    }
    /// <summary>
    /// One side of a bond-stock pair. security is the opposite side, ZGJG is the price from the
    /// row's ZGJ field, and SSRTime is the parsed SSR date.
    /// </summary>
    public class LinkData
    {
        public Security security = Security.BadSecurity;
        public double ZGJG = 0;
        public DateTime SSRTime;
        public LinkData(Security sec, double price, DateTime time)
        {
            this.security = sec;
            this.ZGJG = price;
            this.SSRTime = time;
        }
        public LinkData() { }
    }
}
