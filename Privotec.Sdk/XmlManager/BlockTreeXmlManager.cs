namespace Privotec.Sdk.XmlManager
{
    /// <summary>
    /// The quote lists' block tree, which 012's start loads after the market ini. The commit holds
    /// no block tree file and no line reads one, so this is its plainest working form: there is
    /// nothing to load.
    /// </summary>
    public static class BlockTreeXmlManager
    {
        public static Task StartInitBlockTree() => Task.CompletedTask;
    }
}
