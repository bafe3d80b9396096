/*
 * Connects to a market-data front at AdapterCfg.Address, logs in as soon as the connection is
 * reported, and turns each depth-market-data callback into a QuoteInfo raised through
 * OnQuoteReceived. Init must run after AdapterCfg is set. Connection and login state change only
 * inside the quoter callbacks, and Sub and UnSub refuse to act until the connected flag is true.
 * Dispose releases the quoter and sets it to null, so Init has to run again before any further
 * subscription.
 */
using Flight.Base;
using Privotec.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Jalsavan.Sdk;
using Ctp.Core;
using Privotec.Core.Protocols;

namespace Flight.Quote
{
    public class CTPQuoteAdapter
        : IQuoteAdapter
    {
        /// <summary>
        /// Created in Init and set to null in Dispose; Sub and UnSub dereference it, so they rely
        /// on Init having run first.
        /// </summary>
        Quoter quoter;
        /// <summary>
        /// Pre-incremented before each login request, so the first request id sent is 1.
        /// </summary>
        private int RequestID;
        /// <summary>
        /// Set by the connected callback and cleared on disconnect or Dispose; this is the only
        /// flag Sub and UnSub check.
        /// </summary>
        private bool isConnect = false;
        private bool isLogin = false;

        public QuoteAdapterCfg AdapterCfg { get; set; }
        public event Action<string, QuoteInfo> OnQuoteReceived;

        /// <summary>
        /// Handlers are attached before RegisterFront and quoter.Init so that callbacks raised
        /// during startup already reach this class; AdapterCfg must be non-null here, and the
        /// method always returns true.
        /// </summary>
        public bool Init()
        {
            quoter = new Quoter();
            quoter.OnFrontConnected += Quoter_OnFrontConnected;
            quoter.OnFrontDisconnected += Quoter_OnFrontDisconnected;
            quoter.UserLoginResponse += Quoter_UserLoginResponse;
            quoter.OnRtnDepthMarketData += Quoter_OnRtnDepthMarketData;
            quoter.RegisterFront(AdapterCfg.Address);
            quoter.Init();
            return true;
        }

        /// <summary>
        /// Every price level outside [LowerLimitPrice, UpperLimitPrice] is reported as 0. With
        /// limits 3000..3500, an ask of 3200 passes and an ask of 9999 becomes 0. Rise is LastPrice
        /// minus PreSettlementPrice: a last of 3210 against 3000 gives a Rise of 210 and a
        /// RisePercent of 0.07. Open-interest doubles are converted to int with Convert.ToInt32,
        /// which rounds.
        /// </summary>
        private void Quoter_OnRtnDepthMarketData(RtnDepthMarketResponseData data)
        {
            //ctp行情：购买价格已经大于涨跌价格或者小于涨跌停价格时设为0
            if(data.AskPrice1 > data.UpperLimitPrice || data.AskPrice1 < data.LowerLimitPrice)
            {
                data.AskPrice1 = 0.0;
            }
            if (data.BidPrice1 > data.UpperLimitPrice || data.BidPrice1 < data.LowerLimitPrice)
            {
                data.BidPrice1 = 0.0;
            }
            var quoteInfo = new QuoteInfo()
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
                //增加了数值范围的判定
                SettlementPx = (data.SettlementPrice < 1.0 || data.SettlementPrice> int.MaxValue) ? 0.0: data.SettlementPrice
            };
            // Set after the initializer because it reads Rise from the finished object.
            quoteInfo.RisePercent = quoteInfo.Rise / data.PreSettlementPrice;

            OnQuoteReceived?.Invoke(quoteInfo.Symbol, quoteInfo);
        }

        /// <summary>
        /// The NaN test is needed because every comparison with NaN is false, so a NaN price would
        /// otherwise pass both bound checks; both bounds are inclusive.
        /// </summary>
        private double ConvertAskBidPrice(double price, double upperLimitPrice, double lowerLimitPrice)
        {
            if (double.IsNaN(price) || price > upperLimitPrice || price < lowerLimitPrice)
            {
                price = 0;
            }
            return price;
        }

        /// <summary>
        /// Only the connected flag is cleared; isLogin keeps its last value.
        /// </summary>
        private void Quoter_OnFrontDisconnected(int nReason)
        {
            isConnect = false;
        }

        private void Quoter_OnFrontConnected()
        {
            isConnect = true;
            // Login is requested on every (re)connect, with only UserID filled from BrokerAccount.
            quoter.ReqUserLogin(new UserLoginRequestData() { UserID = AdapterCfg.BrokerAccount }, ++RequestID);
        }

        private void Quoter_UserLoginResponse(UserLoginResponseData pRspUserLogin, ResponseInformation pRspInfo, int nRequestID, bool bIsLast)
        {
            // Login counts as successful only when ErrorID is 0; pRspInfo is dereferenced without
            // a null check.
            isLogin = pRspInfo.ErrorID == 0;
        }

        /// <summary>
        /// Returns false for a null or empty list or while disconnected; otherwise true when
        /// SubscribeMarketData returns a non-negative value. The login flag is not consulted.
        /// </summary>
        public bool Sub(List<String> symbols)
        {
            if (symbols == null || symbols.Count == 0)
                return false;

            if (!isConnect)
                return false;

            return quoter.SubscribeMarketData(symbols, symbols.Count) >= 0;
        }

        /// <summary>
        /// Mirrors Sub, with the same guards and the same non-negative success rule.
        /// </summary>
        public bool UnSub(List<String> symbols)
        {
            if (symbols == null || symbols.Count == 0)
                return false;

            if (!isConnect)
                return false;

            return quoter.UnSubscribeMarketData(symbols, symbols.Count) >= 0;
        }

        /// <summary>
        /// A second call finds quoter null and only clears the flag again; handlers are not
        /// detached, but the released quoter is dropped.
        /// </summary>
        public void Dispose()
        {
            isConnect = false;
            if (quoter != null)
            {
                quoter.Release();
                quoter = null;
            }
        }
    }
}
