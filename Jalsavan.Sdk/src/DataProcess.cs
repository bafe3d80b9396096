/*
 * Sends one market-check request through DataCenterWrap.RequestMarketCheck and turns the reply
 * into text, returning an empty string when the response is marked bad.
 */
using System;
using Privotec.Core.Protocols;
using Privotec.Util;
using System.Threading.Tasks;

namespace Jalsavan.Sdk
{
    delegate void MarketCheckedHandle(string market, bool isRight);
    class MarketChangeCheck
    {
        private string Market;
        private MarketCheckedHandle MarketChecked;

        public MarketChangeCheck(string Market)
        {
            this.Market = Market;
        }

        /// <summary>
        /// DataService treats the empty result as a failed check and counts it toward its retry
        /// limit.
        /// </summary>
        public async Task<string> DoRequest(string market, string timeindex)
        {
            DataResponseV2 response = await DataCenterWrap.RequestMarketCheck(market, timeindex);
            if (response.IsBad)
                return string.Empty;
            return response.AsString();
        }

    }
}
