using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privotec.Core;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The watch list's arbitrage contracts, kept on this machine (the cloud watch list holds the
    /// plain contracts): one security a line in users\&lt;account&gt;\self_stock\ArbitrageSelfStock.txt.
    /// reload reads the file again after the watch list changed elsewhere.
    /// </summary>
    public class SelfStockManager
    {
        public static SelfStockManager instance { get; } = new SelfStockManager();

        public List<Security> ArbitrageSelfSecurities { get; private set; } = new List<Security>();

        private SelfStockManager()
        {
            reload();
        }

        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "self_stock", "ArbitrageSelfStock.txt");

        public void reload()
        {
            var path = FilePath;
            ArbitrageSelfSecurities = File.Exists(path)
                ? File.ReadAllLines(path).Select(Security.FromString).Where(Security.IsGood).ToList()
                : new List<Security>();
        }

        public static void SaveArbitrageSecurities(List<Security> securities)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, securities.Where(Security.IsGood).Select(s => s.ToString()));
            instance.ArbitrageSelfSecurities = new List<Security>(securities);
        }
    }
}
