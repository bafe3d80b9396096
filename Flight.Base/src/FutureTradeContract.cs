/*
 * Plain holder for one futures contract's identifiers (codes, market, variety and exchange) and
 * its dates. Every date, including the final close date and the last trade day, is an unparsed
 * string, so readers must know the format used by whoever fills it.
 */
namespace Flight.Base
{
    /// <summary>
    /// 期货合约
    /// </summary>
    public class FutureTradeContract
    {
        public string ContractCode { get; set; }

        public string IFindCode { get; set; }

        public string Market { get; set; }


        public string Variety { get; set; }
        public string VarietyShortName { get; set; }

        public string Exchange { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string MarketCode { get; set; }
        public string FinalCloseDate { get; set; }

        /// <summary>
        /// 最后交易日
        /// </summary>
        public string LastTradeDay { get; set; }
    }
}
