namespace Privotec.Sdk.XmlManager
{
    /// <summary>
    /// The quote lists' block tree, which Product.IntelligenceTrade's start loads after the market ini. No block
    /// tree file is known and nothing reads one, so this is its plainest working form: there is
    /// nothing to load.
    /// </summary>
    public static class BlockTreeXmlManager
    {
        public static Task StartInitBlockTree() => Task.CompletedTask;
    }
}
