using System.IO;

namespace Privotec.Sdk.StockDataCorrelation
{
    public static class StockCommonClass
    {
        /// <summary>
        /// The folder beside the program where the quote server's reference files (stock links,
        /// market ini, ...) are kept for use while the server cannot be reached.
        /// </summary>
        public static string InternalDirectoryPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "internal");
    }
}
