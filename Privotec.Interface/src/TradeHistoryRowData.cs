/*
 * Plain row holder for one trade history entry: time text, latest price and volume figures, plus
 * an IsBad flag whose property only reads and writes the private _isbad field.
 */
namespace Privotec.Interface
{
    public class TradeHistoryRowData
    {
        public string Time { get; set; }
        public double Latest { get; set; }
        public double Volclass { get; set; }
        public double LatestTransactionVolume { get; set; }
        public double PositionIncrease { get; set; }
        public double TransactionCount { get; set; }

        public bool IsBad
        {
            get => _isbad;
            set => _isbad = value;
        }

        private bool _isbad;
        public double TasNowVolume { get; set; }
        public double TasAllVolume { get; set; }
    }
}
