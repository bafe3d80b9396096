namespace Privotec.Core
{
    /// <summary>One trade (tick) of a security's trade history: its time and its field values.</summary>
    public class TradeHistroyDataItem
    {
        public TradeHistroyDataItem(DateTime date_time, Dictionary<Field, FieldValue> values)
        {
            this.date_time = date_time;
            this.values = values ?? new Dictionary<Field, FieldValue>();
        }

        public DateTime date_time { get; }

        public Dictionary<Field, FieldValue> values { get; }
    }
}
