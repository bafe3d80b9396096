namespace Privotec.Interface
{
    /// <summary>
    /// One chosen option leg: call or put, buy or sell, and its strike (exercise) price.
    /// </summary>
    public class OptionStrategySelectModel
    {
        public bool IsCall { get; set; }

        public bool IsBuy { get; set; }

        public double ExecutePrice { get; set; }
    }
}
