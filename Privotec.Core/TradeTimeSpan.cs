namespace Privotec.Core
{
    /// <summary>One trading session, from <see cref="start"/> to <see cref="stop"/>, both ends included.</summary>
    public class TradeTimeSpan
    {
        public TradeTimeSpan(DateTime start, DateTime stop)
        {
            this.start = start;
            this.stop = stop;
        }

        public DateTime start { get; set; }

        public DateTime stop { get; set; }
    }
}
