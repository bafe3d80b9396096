using System;
using Privotec.Interface;

namespace Privotec.Sdk.Warn
{
    /// <summary>
    /// One triggered alert (the model behind Privotec.Interface.Rpc.ResultDataDto): the alert, the
    /// bell it rings, whether the user has read it, when and on which security it fired.
    /// ResultType is the WarnType name of the alert that fired.
    /// </summary>
    public class ResultData
    {
        public WarnDataModel warndata { get; set; }
        public bool UnReaded { get; set; }
        public ImageType BellType { get; set; }
        public string ReusltName { get; set; }
        public string comment { get; set; }
        public string ResultValue { get; set; }
        public string ResultType { get; set; }
        public DateTime Time { get; set; }
        public string StrTime { get; set; }
        public string StockName { get; set; }
        public string Stockmarket { get; set; }
        public string StockCode { get; set; }
        public string Id { get; set; }
    }
}
