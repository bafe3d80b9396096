namespace Jalsavan.Sdk
{
    /// <summary>
    /// The conditional-order page's cache, which 012 clears when the quote session comes back and
    /// on power changes. No line of the commit fills it, so this is its plainest working form:
    /// clearing it has nothing to drop.
    /// </summary>
    public class SuperTradeCache
    {
        public static readonly SuperTradeCache instance = new SuperTradeCache();

        public void Clear()
        {
        }
    }
}
