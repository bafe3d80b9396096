using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Flight.Product
{
    /// <summary>
    /// Which trade accounts have been shown the buy/sell mark guide (BSMarkGuideWindow), kept per
    /// user in personal_center/BuySellMarkGuide.txt, one account id a line, so the guide appears
    /// once an account.
    /// </summary>
    public class BuySellMarkConfig
    {
        private static readonly Lazy<BuySellMarkConfig> _instance = new Lazy<BuySellMarkConfig>(() => new BuySellMarkConfig());
        private readonly object _lock = new object();
        private readonly string _filePath;
        private HashSet<string> _guideShowed;

        public static BuySellMarkConfig Instance => _instance.Value;

        private BuySellMarkConfig()
        {
            _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "personal_center", "BuySellMarkGuide.txt");
        }

        /// <summary>True once the guide was shown for the account; null before.</summary>
        public bool? GetGuideShowed(string accountId)
        {
            lock (_lock)
            {
                return Load().Contains(accountId) ? true : (bool?)null;
            }
        }

        public void SetGuideShowed(string accountId, bool showed)
        {
            lock (_lock)
            {
                var accounts = Load();
                if (!(showed ? accounts.Add(accountId) : accounts.Remove(accountId)))
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                File.WriteAllLines(_filePath, accounts);
            }
        }

        private HashSet<string> Load()
        {
            return _guideShowed ??= File.Exists(_filePath)
                ? new HashSet<string>(File.ReadAllLines(_filePath).Where(x => !string.IsNullOrWhiteSpace(x)))
                : new HashSet<string>();
        }
    }
}
