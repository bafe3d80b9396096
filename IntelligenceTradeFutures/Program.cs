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
            // The application is its own data process: it signs in to the quote servers and keeps
            // the watch list itself, so AppService registers the data process's services here (as
            // Product.Data's start does) and its broker logins run in this process.
            Privotec.Util.IPC.IPCMessageDispatcher.DataAppPID = System.Diagnostics.Process.GetCurrentProcess().Id;
            Product.IntelligenceTrade.IntelligenceApplication.RunInstance(args);
        }
    }
}
