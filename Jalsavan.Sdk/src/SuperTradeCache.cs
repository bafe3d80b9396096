namespace Jalsavan.Sdk
{
    /// <summary>
    /// The conditional-order page's cache, which Product.IntelligenceTrade clears when the quote session comes back and
    /// on power changes. Nothing fills it, so clearing it has nothing to drop.
    /// </summary>
    public class SuperTradeCache
    {
        public static readonly SuperTradeCache instance = new SuperTradeCache();

        public void Clear()
        {
        }
    }
}
