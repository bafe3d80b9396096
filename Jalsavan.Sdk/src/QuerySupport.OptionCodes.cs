using Flight.Base;
using Privotec.Core;
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The tables the trading-side quote client (Flight.Quote's PrivotecClientQuote) looks codes up in:
    /// the data centre's futures and option market of each
    /// exchange, and the option codes known in both the data centre's and the exchange's form.
    /// </summary>
    public static partial class QuerySupport
    {
        public static List<JALSAVANOptionCode> OptionCodes { get; private set; } = new List<JALSAVANOptionCode>();

        public static readonly Dictionary<Exchange_F, string> MarketFutDic = new Dictionary<Exchange_F, string>()
        {
            { Exchange_F.CFFEX, Markets.IndexFuture.ToString() },
            { Exchange_F.CZCE, Markets.ZhengZhouFutures.ToString() },
            { Exchange_F.DCE, Markets.DaLianFutures.ToString() },
            { Exchange_F.SHFE, Markets.ShangHaiFutures.ToString() },
            { Exchange_F.INE, Markets.ShangHaiFutures.ToString() },
            { Exchange_F.NONE, "" },
            { Exchange_F.GFEX, Markets.GuangZhouFutures.ToString() },
        };

        public static readonly Dictionary<Exchange_F, string> MarketOptionDic = new Dictionary<Exchange_F, string>()
        {
            { Exchange_F.CFFEX, Markets.IndexOption.ToString() },
            { Exchange_F.CZCE, Markets.ZZOption.ToString() },
            { Exchange_F.DCE, Markets.DLOption.ToString() },
            { Exchange_F.SHFE, Markets.SHOption.ToString() },
            { Exchange_F.INE, Markets.SHOption.ToString() },
            { Exchange_F.NONE, "" },
            { Exchange_F.GFEX, Markets.GZOption.ToString() },
        };
    }
}
