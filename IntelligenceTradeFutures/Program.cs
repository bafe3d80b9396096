namespace IntelligenceTradeFutures
{
    /// <summary>
    /// The intelligent-trade application's start:
    /// IntelligenceTradeFutures.exe account=&lt;user&gt; password=&lt;password&gt; [skin=&lt;theme&gt;].
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Product.IntelligenceTrade.IntelligenceApplication.RunInstance(args);
        }
    }
}
