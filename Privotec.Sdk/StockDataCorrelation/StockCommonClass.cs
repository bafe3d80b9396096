using System;
using System.IO;

namespace Privotec.Sdk.StockDataCorrelation
{
    /// <summary>
    /// Where the program keeps the data files it downloads for its own use (Product.Data's stock-link
    /// service caches StockLink.ini there).
    /// </summary>
    public static class StockCommonClass
    {
        public static string InternalDirectoryPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "internal");
    }
}
