using Flight.Base;
using Privotec.Util;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Xml;

namespace Flight.Sdk
{
    /// <summary>
    /// The trading settings kept in users\setting.xml: one element under the root per key
    /// ("Basic-SoundNotify", "OverPrice-Future-BasicPrice", ...), its text the value. A key that
    /// names a product ("-Future-" or "-Option-", ConfigureKeys.CurrentProduct) is read and written
    /// for the product class the caller gives.
    /// </summary>
    public class SettingManager
    {
        private static readonly Lazy<SettingManager> _instance = new Lazy<SettingManager>(() => new SettingManager(Path.Combine(ApplicationHelper.BaseDirectory, "users", "setting.xml")));

        public static SettingManager Instance => _instance.Value;

        /// <summary>
        /// Whether the symbol's setting closes today's position first (SettingHelpers.GetIsFirstToday).
        /// </summary>
        public static bool SetNotFirstCloseToday(Jalsavan.Sdk.Code_F code) => SettingHelpers.GetIsFirstToday(code);

        private readonly object _lock = new object();
        private readonly string _filePath;
        private XmlDocument _doc;

        public SettingManager(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// The key's value, or defaultValue when it is not set; isReload reads the file again first.
        /// </summary>
        public string GetValue(string k, string defaultValue = "", bool isReload = false)
        {
            lock (_lock)
            {
                if (isReload)
                {
                    _doc = null;
                }
                return Document().DocumentElement.SelectSingleNode(k)?.InnerText ?? defaultValue;
            }
        }

        /// <summary>
        /// The value of the key for the product class (options or futures); empty when not set.
        /// </summary>
        public string GetValue(string key, ProductClass productClass)
        {
            return GetValue(ForProduct(key, productClass));
        }

        public void SetValue(string key, string value)
        {
            lock (_lock)
            {
                var doc = Document();
                var node = doc.DocumentElement.SelectSingleNode(key);
                if (node == null)
                {
                    node = doc.DocumentElement.AppendChild(doc.CreateElement(key));
                }
                node.InnerText = value ?? string.Empty;
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                doc.Save(_filePath);
            }
        }

        public void SetValue(string key, string value, ProductClass productClass)
        {
            SetValue(ForProduct(key, productClass), value);
        }

        /// <summary>
        /// Empties the per-variety list the key names (ConfigureKeys.OverPriceSet or
        /// StopLossProfitPointSet), before the caller writes back the entries that differ from the
        /// global values. One list serves every product class.
        /// </summary>
        public void ResetModify(ProductClass productClass, string key)
        {
            Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty(VarietyPointList(key), new List<VarietyPointRecord>());
        }

        /// <summary>
        /// Sets a variety's over-price ticks ("buy|sell") on the market (the exchange's description),
        /// as SettingHelpers.GetOverPricePoint reads them.
        /// </summary>
        public void UpdateOverPrice(string market, string variety, string value)
        {
            UpdateVarietyPoint(ConfigureKeys.OverPriceSet, market, variety, value);
        }

        /// <summary>
        /// Sets a variety's stop-loss and take-profit ticks ("loss|profit") on the market.
        /// </summary>
        public void UpdateStopLossProfitPoint(string market, string variety, string value)
        {
            UpdateVarietyPoint(ConfigureKeys.StopLossProfitPointSet, market, variety, value);
        }

        /// <summary>
        /// The market's per-variety over-price ticks, variety to "buy|sell".
        /// </summary>
        public Dictionary<string, string> GetOverPriceByMarketName(string market)
        {
            return VarietyPoints(ConfigureKeys.OverPriceSet, market);
        }

        /// <summary>
        /// The market's per-variety stop ticks, variety to "loss|profit".
        /// </summary>
        public Dictionary<string, string> GetStopLossProfitPoint(string market)
        {
            return VarietyPoints(ConfigureKeys.StopLossProfitPointSet, market);
        }

        private static Expression<Func<TradeSettings, List<VarietyPointRecord>>> VarietyPointList(string key)
        {
            switch (key)
            {
                case ConfigureKeys.OverPriceSet:
                    return s => s.Common.OverPriceSet;
                case ConfigureKeys.StopLossProfitPointSet:
                    return s => s.Common.StopLossProfitPointSet;
                default:
                    throw new ArgumentOutOfRangeException(nameof(key), key, null);
            }
        }

        private static void UpdateVarietyPoint(string key, string market, string variety, string value)
        {
            var list = new List<VarietyPointRecord>(Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty(VarietyPointList(key)) ?? new List<VarietyPointRecord>());
            var record = list.Find(r => r.Exchange == market && r.Variety == variety);
            if (record == null)
            {
                list.Add(new VarietyPointRecord { Exchange = market, Variety = variety, Value = value });
            }
            else
            {
                record.Value = value;
            }
            Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty(VarietyPointList(key), list);
        }

        private static Dictionary<string, string> VarietyPoints(string key, string market)
        {
            var points = new Dictionary<string, string>();
            Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty(VarietyPointList(key))?.FindAll(r => r.Exchange == market).ForEach(r => points[r.Variety] = r.Value);
            return points;
        }

        /// <summary>
        /// Puts the product's settings name (as ConfigureKeys.SetBasicSettingssProduct names it) in
        /// place of the one the key was built with.
        /// </summary>
        private static string ForProduct(string key, ProductClass productClass)
        {
            string product = productClass == ProductClass.Options ? "Option" : "Future";
            return Regex.Replace(key, "-(Future|Option)-", "-" + product + "-");
        }

        /// <summary>
        /// The default lots set for the variety (DefaultLots-TypeLots), else the product's global
        /// lots; as StockOptionSettingManager.GetLotsByVariety does for stock options.
        /// </summary>
        public string GetLotsByVariety(string variety, ProductClass productClass)
        {
            var records = Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<TradeSettings, System.Collections.Generic.List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet);
            var record = records?.Find(r => r.Variety == variety);
            return record != null ? record.Value : Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty<int>(s => s.GlobalPointsLots, productClass).ToString();
        }

        /// <summary>
        /// Drops the stored per-variety default lots (DefaultLots-TypeLots); the default lots page
        /// then writes back the rows that differ from the global lots.
        /// </summary>
        public void ResetLots(ProductClass productClass)
        {
            Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<TradeSettings, System.Collections.Generic.List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, new System.Collections.Generic.List<VarietyPointRecord>());
        }

        /// <summary>
        /// Sets the variety's default lots, replacing a value stored before.
        /// </summary>
        public void UpdateDefaultLots(string variety, string lots)
        {
            var records = new System.Collections.Generic.List<VarietyPointRecord>(Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<TradeSettings, System.Collections.Generic.List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet) ?? new System.Collections.Generic.List<VarietyPointRecord>());
            records.RemoveAll(r => r.Variety == variety);
            records.Add(new VarietyPointRecord { Variety = variety, Value = lots });
            Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty<TradeSettings, System.Collections.Generic.List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, records);
        }

        /// <summary>
        /// Every stored per-variety default lots value, by variety.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> GetAllLots()
        {
            var lots = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var record in Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty<TradeSettings, System.Collections.Generic.List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet) ?? new System.Collections.Generic.List<VarietyPointRecord>())
            {
                lots[record.Variety] = record.Value;
            }
            return lots;
        }

        private XmlDocument Document()
        {
            if (_doc == null)
            {
                var doc = new XmlDocument();
                if (File.Exists(_filePath))
                {
                    doc.Load(_filePath);
                }
                else
                {
                    doc.AppendChild(doc.CreateElement("setting"));
                }
                _doc = doc;
            }
            return _doc;
        }
    }
}
