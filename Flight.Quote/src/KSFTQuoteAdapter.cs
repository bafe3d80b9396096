/*
 * Connects to a KSFT market-data front and turns its depth-market-data pushes into QuoteInfo
 * objects raised through OnQuoteReceived. Init creates the KSFTMDAdapter once, wires its connect,
 * disconnect, login and data events, and starts it. Connecting is asynchronous: OnFrontConnected
 * sets isConnect and sends a login request, and OnRspUserLogin records the result. Sub and UnSub
 * expand three-digit contract months to four digits before sending them. Incoming CZCE symbols are
 * shortened again through Code_F, so callers see the same form they subscribed with.
 */
using Jalsavan.Sdk;
using Flight.Base;
using KSFT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace Flight.Quote
{
    public class KSFTQuoteAdapter : IQuoteAdapter
    {
        public QuoteAdapterCfg AdapterCfg { get; set; }

        public event Action<string, QuoteInfo> OnQuoteReceived;

        /// <summary>
        /// Created only when null, so Init after Dispose builds a fresh instance; Dispose releases
        /// it and sets it back to null.
        /// </summary>
        private KSFTMDAdapter quoter;
        /// <summary>
        /// Pre-incremented for each login, so the first request id is 1 and every later id is
        /// distinct.
        /// </summary>
        private int RequestID;
        private bool isConnect = false;
        private bool isLogin = false;

        /// <summary>
        /// Always returns true, because the connection result arrives later through
        /// OnFrontConnected; a Sub made right after Init returns false until then. Calling Init
        /// again reuses the instance without wiring the handlers twice.
        /// </summary>
        public bool Init()
        {
            if (this.quoter == null)
            {
                this.quoter = new KSFTMDAdapter(@".\KingstarLog\", false);
                this.quoter.OnFrontConnected += new FrontConnected(OnFrontConnected);
                this.quoter.OnFrontDisconnected += new FrontDisconnected(OnFrontDisconnected);
                this.quoter.OnRspUserLogin += new RspUserLogin(OnRspUserLogin);
                this.quoter.OnRtnDepthMarketData += new RtnDepthMarketData(OnRtnDepthMarketData);               
            }

            this.quoter.RegisterFront(AdapterCfg.Address);
            this.quoter.Init();

            return true;
        }

        /// <summary>
        /// isConnect is set before the login reply arrives, so Sub can succeed whether or not the
        /// login later fails.
        /// </summary>
        private void OnFrontConnected()
        {
            isConnect = true;
            var loginField = new ThostFtdcReqUserLoginField
            {
                UserID = AdapterCfg.BrokerAccount,
                Password = AdapterCfg.Password
            };
            this.quoter.ReqUserLogin(loginField, ++this.RequestID);
        }

        private void OnRspUserLogin(ThostFtdcRspUserLoginField pRspUserLogin, ThostFtdcRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            // A null response info counts as failure; only ErrorID 0 counts as success.
            isLogin = pRspInfo == null ? false : pRspInfo.ErrorID == 0;
        }

        private void OnFrontDisconnected(int nReason)
        {
            isConnect = false;
        }

        private void OnRtnDepthMarketData(ThostFtdcDepthMarketDataField data)
        {
            // Changes the incoming data object itself. ConvertAskBidPrice applies the same test
            // below, so level-one prices come out as 0 in either case.
            if (data.AskPrice1 > data.UpperLimitPrice || data.AskPrice1 < data.LowerLimitPrice)
            {
                data.AskPrice1 = 0;
            }
            if (data.BidPrice1 > data.UpperLimitPrice || data.BidPrice1 < data.LowerLimitPrice)
            {
                data.BidPrice1 = 0;
            }

            // Position values go through Convert.ToInt32, which rounds a double to the nearest
            // integer, sending ties to the even one (1234.5 becomes 1234), and throws
            // OverflowException beyond the Int32 range. TodayPosition is OpenInterest -
            // PreOpenInterest, e.g. 5000 - 4800 = 200.
            QuoteInfo quoteInfo = new QuoteInfo()
            {
                Symbol = data.InstrumentID,
                AskPrice1 = ConvertAskBidPrice(data.AskPrice1, data.UpperLimitPrice, data.LowerLimitPrice),
                AskPrice2 = ConvertAskBidPrice(data.AskPrice2, data.UpperLimitPrice, data.LowerLimitPrice),
                AskPrice3 = ConvertAskBidPrice(data.AskPrice3, data.UpperLimitPrice, data.LowerLimitPrice),
                AskPrice4 = ConvertAskBidPrice(data.AskPrice4, data.UpperLimitPrice, data.LowerLimitPrice),
                AskPrice5 = ConvertAskBidPrice(data.AskPrice5, data.UpperLimitPrice, data.LowerLimitPrice),
                BidPrice1 = ConvertAskBidPrice(data.BidPrice1, data.UpperLimitPrice, data.LowerLimitPrice),
                BidPrice2 = ConvertAskBidPrice(data.BidPrice2, data.UpperLimitPrice, data.LowerLimitPrice),
                BidPrice3 = ConvertAskBidPrice(data.BidPrice3, data.UpperLimitPrice, data.LowerLimitPrice),
                BidPrice4 = ConvertAskBidPrice(data.BidPrice4, data.UpperLimitPrice, data.LowerLimitPrice),
                BidPrice5 = ConvertAskBidPrice(data.BidPrice5, data.UpperLimitPrice, data.LowerLimitPrice),
                AskVolume1 = data.AskVolume1,
                AskVolume2 = data.AskVolume2,
                AskVolume3 = data.AskVolume3,
                AskVolume4 = data.AskVolume4,
                AskVolume5 = data.AskVolume5,
                BidVolume1 = data.BidVolume1,
                BidVolume2 = data.BidVolume2,
                BidVolume3 = data.BidVolume3,
                BidVolume4 = data.BidVolume4,
                BidVolume5 = data.BidVolume5,
                UpperLimitPx = data.UpperLimitPrice,
                LowerLimitPx = data.LowerLimitPrice,
                LastPrice = data.LastPrice,
                Rise = data.LastPrice - data.PreSettlementPrice,
                Position = Convert.ToInt32(data.OpenInterest),
                PrePosition = Convert.ToInt32(data.PreOpenInterest),
                Volume = data.Volume,
                TodayPosition = Convert.ToInt32(data.OpenInterest - data.PreOpenInterest),
                PreClosePx = data.PreClosePrice,
                PreSettlementPx = data.PreSettlementPrice,
                SettlementPx = data.SettlementPrice < 1 || data.SettlementPrice > Int32.MaxValue ? 0 : data.SettlementPrice //正常范围内才赋值
            };

            // The symbol is rewritten after construction, so the event key and QuoteInfo.Symbol
            // both carry the converted form.
            quoteInfo.RisePercent = quoteInfo.Rise / data.PreSettlementPrice;
            quoteInfo.Symbol = GetThreeNumberFuturesSymbol(quoteInfo.Symbol);

            if (OnQuoteReceived != null)
            {
                OnQuoteReceived(quoteInfo.Symbol, quoteInfo);
            }
        }

        private double ConvertAskBidPrice(double price, double upperLimitPrice, double lowerLimitPrice)
        {
            // Same inclusive-band rule as the FIX adapter: NaN or a price outside [lower, upper]
            // becomes 0.
            if (double.IsNaN(price) || price > upperLimitPrice || price < lowerLimitPrice)
            {
                price = 0;
            }

            return price;
        }

        /// <summary>
        /// Each symbol is converted before the connection check; a null or empty item becomes an
        /// empty string. Once disposed, isConnect is false, so quoter is never touched while null.
        /// Returns true only when SubscribeMarketData returns 0.
        /// </summary>
        public bool Sub(List<string> symbols)
        {
            if (symbols == null || symbols.Count == 0)
            {
                return false;
            }

            List<string> tmpSymbols = new List<string>();
            foreach (var item in symbols)
            {
                tmpSymbols.Add(GetFourNumberFuturesSymbol(item));
            }
            string[] list = tmpSymbols.ToArray();
            if (!isConnect)
            {
                return false;
            }

            return this.quoter.SubscribeMarketData(list) == 0;
        }

        /// <summary>
        /// Mirrors Sub, converting symbols the same way and succeeding only when
        /// UnSubscribeMarketData returns 0.
        /// </summary>
        public bool UnSub(List<string> symbols)
        {
            if (symbols == null || symbols.Count == 0)
            {
                return false;
            }

            List<string> tmpSymbols = new List<string>();
            foreach (var item in symbols)
            {
                tmpSymbols.Add(GetFourNumberFuturesSymbol(item));
            }
            string[] list = tmpSymbols.ToArray();
            if (!isConnect)
            {
                return false;
            }

            return this.quoter.UnSubscribeMarketData(list) == 0;
        }

        public void Dispose()
        {
            // Safe to call repeatedly, because quoter is released only while it is non-null and is
            // then set to null.
            this.isConnect = false;

            if (this.quoter != null)
            {
                this.quoter.Release();
                this.quoter = null;
            }
        }

        /// <summary>
        /// 郑州期货合约从3位数字转成4位数字
        /// </summary>
        /// <param name="threeSymbol"></param>
        /// <returns></returns>
        private string GetFourNumberFuturesSymbol(string threeSymbol)
        {
            if (string.IsNullOrEmpty(threeSymbol))
            {
                return string.Empty;
            }

            string code = string.Empty;
            string mouth = string.Empty;

            // Stripping digits leaves the letters, e.g. "SR405" gives "SR"; stripping letters
            // leaves "405". Any other character, such as "-", stays in the month part and makes
            // TryParse fail, so the symbol is returned unchanged.
            Regex r = new Regex("[0-9]", RegexOptions.IgnoreCase);
            code = r.Replace(threeSymbol, "");

            r = new Regex("[a-z]", RegexOptions.IgnoreCase);
            mouth = r.Replace(threeSymbol, "");

            int m = 0;
            // Only months below 1000 are expanded, so a four-digit month such as "SR2405" is
            // returned unchanged.
            if (int.TryParse(mouth, out m) && m < 1000)
            {
                int c = 0;
                int.TryParse(DateTime.Now.ToString("yyMM"), out c);
                // Adds the thousands digit of the current yyMM. In 2311 (c = 2311), 405 becomes
                // 405 + 2000 = 2405, which is not below 2311, so the result is "SR2405".
                m = m + (c / 1000) * 1000;
                // A month that would already be past rolls forward by 1000: in 2311, 301 becomes
                // 2301, which is below 2311, so it becomes 3301.
                if (m < c)
                {
                    m = m + 1000;
                }
                return code + m.ToString();
            }

            return threeSymbol;
        }

        private string GetThreeNumberFuturesSymbol(string fourSymbol, Exchange_F exchange_F = 0)
        {
            // Symbols that Code_F marks as bad are returned unchanged. With the default exchange
            // of 0, the exchange parsed by Code_F is used, and only CZCE symbols are replaced by
            // Code_F.InstrumentId.
            Code_F code_F = new Code_F(fourSymbol);
            if (code_F.IsBad)
            {
                //非期货三位数标的
                return fourSymbol;
            }

            if (exchange_F == 0)
            {
                exchange_F = code_F.Exchange;
            }

            if (exchange_F == Exchange_F.CZCE)
            {
                return code_F.InstrumentId;
            }

            return fourSymbol;
        }
    }
}
