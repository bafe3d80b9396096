using Flight.Base;
using Privotec.Util;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Xml;

namespace Flight.Sdk
{
    /// <summary>
    /// The trading settings kept in users\setting.xml: one element under the root per key
    /// ("Basic-SoundNotify", "OverPrice-Future-BasicPrice", ...), its text the value. A key that
    /// names a product ("-Future-" or "-Option-", ConfigureKeys.CurrentProduct) is read and written
    /// for the product class the caller gives. The keys the trade settings hold (those
    /// TradeSettingConfigPersister moves there from this file) are read and written through
    /// AppService.ConfigAccessor instead, so a page and the order path share one value.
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
                var setting = TradeSetting(k);
                if (setting != null)
                {
                    var value = Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty(setting);
                    // The auto-stop page lists its strategies by their descriptions (the base-price
                    // page selects by the enum's name).
                    return value is bool flag ? (flag ? "true" : "false") : value is StopOrderType strategy ? strategy.GetEnumDescription() : value?.ToString() ?? defaultValue;
                }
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
            var setting = TradeSetting(key);
            if (setting != null)
            {
                var type = ((MemberExpression)((UnaryExpression)setting.Body).Operand).Type;
                Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty(setting, type == typeof(bool) ? string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)
                    : type.IsEnum ? Enum.GetValues(type).Cast<Enum>().FirstOrDefault(e => e.GetEnumDescription() == value) ?? Enum.Parse(type, value, true)
                    : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                return;
            }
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
        /// The keys of TradeSettings.Common, as TradeSettingConfigPersister.LoadCommonSettings
        /// names them.
        /// </summary>
        private static readonly Dictionary<string, string> CommonSettingKeys = new Dictionary<string, string>
        {
            ["Basic-SoundNotify"] = nameof(CommonTradeSettings.SoundNotify), ["Basic-SoundType"] = nameof(CommonTradeSettings.SoundType),
            ["Basic-OrderWinPosition"] = nameof(CommonTradeSettings.OrderWinPosition), ["Basic-LinkCode"] = nameof(CommonTradeSettings.LinkCode),
            ["Basic-DoubleCllickOp"] = nameof(CommonTradeSettings.DoubleCllickOp), ["Basic-SuccessWindowTip"] = nameof(CommonTradeSettings.SuccessWindowTip),
            ["Basic-ClickMaxNum"] = nameof(CommonTradeSettings.ClickMaxNum), ["Basic-PlaceAnOrder"] = nameof(CommonTradeSettings.PlaceAnOrder),
            ["Basic-PositionDissection"] = nameof(CommonTradeSettings.PositionDissection), ["Basic-BigOrderSplit"] = nameof(CommonTradeSettings.BigOrderSplit),
            ["Basic-AutoOpenClose"] = nameof(CommonTradeSettings.AutoOpenClose), ["Basic-AutoCancelOrder"] = nameof(CommonTradeSettings.AutoCancelOrder),
            ["Basic-SwitchTradeWarn"] = nameof(CommonTradeSettings.SwitchTradeWarn), ["Basic-MarketEquity"] = nameof(CommonTradeSettings.MarketEquity),
            ["Security-AutoComfirmSettlement"] = nameof(CommonTradeSettings.SecurityAutoComfirmSettlement), ["Security-TipRiskRate"] = nameof(CommonTradeSettings.SecurityTipRiskRate),
            ["Security-RiskRateLimit"] = nameof(CommonTradeSettings.SecurityRiskRateLimit), ["LoginAccountID"] = nameof(CommonTradeSettings.LoginAccountID),
            ["SecuritySearchLock"] = nameof(CommonTradeSettings.SecuritySearchLock), ["MainSmartTradeStatus"] = nameof(CommonTradeSettings.MainSmartTradeStatus),
            ["AutoStopTipShowTitleBar"] = nameof(CommonTradeSettings.AutoStopTipShowTitleBar), ["OverPriceTip"] = nameof(CommonTradeSettings.OverPriceTip),
            ["CondiOrderSigned"] = nameof(CommonTradeSettings.CondiOrderSigned), ["SmartTrade-Agreement"] = nameof(CommonTradeSettings.SmartTradeAgreement),
            ["Stop-CloseWindowWhenInsertOrder"] = nameof(CommonTradeSettings.StopCloseWindowWhenInsertOrder),
            ["Stop-LossWindowDefaultStopStrategy"] = nameof(CommonTradeSettings.StopLossWindowDefaultStopStrategy),
            ["AutoStopTipShowSettingPage"] = nameof(CommonTradeSettings.AutoStopTipShowSettingPage), ["FuturesRedPointShow"] = nameof(CommonTradeSettings.FuturesRedPointShow),
            ["FuturesStopOrderRedPointShow"] = nameof(CommonTradeSettings.FuturesStopOrderRedPointShow),
            ["Strategy-Grid-StopConfirm"] = nameof(CommonTradeSettings.GridStrategyStopNeedConfirm), ["Strategy-Grid-AutoClosePosition"] = nameof(CommonTradeSettings.GridStrategyAutoClosePosition),
            ["Strategy-Grid-CloseOrderType"] = nameof(CommonTradeSettings.GridStrategyCloseOrderType), ["Strategy-Grid-TestDate"] = nameof(CommonTradeSettings.GridStrategyLastTestDate),
            ["Strategy-Grid-OrderLine"] = nameof(CommonTradeSettings.GridStrategyShowOrderLine), ["Strategy-Grid-PosLine"] = nameof(CommonTradeSettings.GridStrategyShowPositionLine),
            ["Strategy-Running"] = nameof(CommonTradeSettings.StrategyRunningState), ["LastSymbol"] = nameof(CommonTradeSettings.LastSymbolBeforeExit),
            ["SimulateMath-New"] = nameof(CommonTradeSettings.NewSimulateMath), ["StockOptionSecuritySearchLock"] = nameof(CommonTradeSettings.StockOptionSecuritySearchLock),
            ["StockSecuritySearchLock"] = nameof(CommonTradeSettings.StockSecuritySearchLock),
        };

        /// <summary>
        /// The keys of a product's settings, as TradeSettingConfigPersister.LoadProductSettings names
        /// them, without their product ("Basic-DefaultOrderPrice" for "Basic-Future-DefaultOrderPrice").
        /// An element whose "value" attribute is a switch (MoneyPercent, PriceLimit) stands for it.
        /// </summary>
        private static readonly Dictionary<string, string> ProductSettingKeys = new Dictionary<string, string>
        {
            ["Basic-DefaultOrderPrice"] = nameof(ProductTradeSettings.DefaultOrderPrice), ["Basic-DefaultCloseOrderPrice"] = nameof(ProductTradeSettings.DefaultCloseOrderPrice),
            ["Basic-Order-Confirm"] = nameof(ProductTradeSettings.OrderConfirm), ["Basic-BackHand-Confirm"] = nameof(ProductTradeSettings.BackHandConfirm),
            ["Basic-ModifyPrice-Confirm"] = nameof(ProductTradeSettings.ModifyPriceConfirm), ["Basic-CloseAvailable-Confirm"] = nameof(ProductTradeSettings.CloseAvailableConfirm),
            ["Basic-Cancel-Confirm"] = nameof(ProductTradeSettings.CancelConfirm), ["Basic-PointPositionListNum"] = nameof(ProductTradeSettings.PointPositionListNum),
            ["Basic-BackhandOrderType"] = nameof(ProductTradeSettings.BackhandOrderType), ["Basic-RatioPingCang"] = nameof(ProductTradeSettings.RatioPingCang),
            ["Basic-AccountClearOrderType"] = nameof(ProductTradeSettings.AccountClearOrderType), ["Basic-FirstTypeList"] = nameof(ProductTradeSettings.FirstTypeList),
            ["Basic-ThreeKey-DoubleClickFastClose"] = nameof(ProductTradeSettings.ThreeKeyDoubleClickFastClose), ["Basic-LockOrderType"] = nameof(ProductTradeSettings.LockOrderType),
            ["DefaultLots-MoneyPercent"] = nameof(ProductTradeSettings.MoneyPercentEnabled), ["DefaultLots-LotsMultiple"] = nameof(ProductTradeSettings.LotsMultiple),
            ["DefaultLots-LotsPercent"] = nameof(ProductTradeSettings.LotsPercent), ["DefaultLots-LotsType"] = nameof(ProductTradeSettings.LotsType),
            ["DefaultLots-Global-Point"] = nameof(ProductTradeSettings.GlobalPointsLots), ["OverPrice-BasicPrice"] = nameof(ProductTradeSettings.OverPriceBasicPrice),
            ["FollowPrice-FollowPriceTriggeringConditions"] = nameof(ProductTradeSettings.FollowPriceTriggeringConditions),
            ["FollowPrice-FollowingPrice"] = nameof(ProductTradeSettings.FollowingPrice), ["FollowPrice-StopFollowPriceStep"] = nameof(ProductTradeSettings.StopFollowPriceStep),
            ["Stop-BasePrice"] = nameof(ProductTradeSettings.StopBasePrice), ["Stop-OrderPriceType"] = nameof(ProductTradeSettings.StopOrderPriceType),
            ["Stop-OrderPriceType-Profit"] = nameof(ProductTradeSettings.StopProfitPriceType), ["Stop-AutoWhenOpen"] = nameof(ProductTradeSettings.StopAutoWhenOpen),
            ["Stop-ShowCreateStopWin"] = nameof(ProductTradeSettings.ShowCreateStopWin), ["Stop-ShowMotifyStopWin"] = nameof(ProductTradeSettings.ShowMotifyStopWin),
            ["Stop-DragCostStop"] = nameof(ProductTradeSettings.DragCostStop), ["Stop-ValidCount"] = nameof(ProductTradeSettings.StopValidCount),
            ["Stop-DefaultStrategy"] = nameof(ProductTradeSettings.StopDefaultStrategy), ["Condi-DefaultOrderType"] = nameof(ProductTradeSettings.CondiDefaultOrderType),
            ["Condi-Expire"] = nameof(ProductTradeSettings.CondiExpire), ["Condi-PriceLimit"] = nameof(ProductTradeSettings.CondiPriceLimitEnabled),
        };

        /// <summary>
        /// The trade setting the key names (a product's key names that product's settings), or null
        /// for a key kept in this file.
        /// </summary>
        private static Expression<Func<TradeSettings, object>> TradeSetting(string key)
        {
            var product = Regex.Match(key, "^([^-]+)-(Future|Option)-(.+)$");
            var settings = Expression.Parameter(typeof(TradeSettings), "s");
            Expression owner;
            string name;
            if (product.Success && ProductSettingKeys.TryGetValue(product.Groups[1].Value + "-" + product.Groups[3].Value, out name))
            {
                owner = Expression.Property(settings, product.Groups[2].Value == "Option" ? nameof(TradeSettings.Option) : nameof(TradeSettings.Futures));
            }
            else if (CommonSettingKeys.TryGetValue(key, out name))
            {
                owner = Expression.Property(settings, nameof(TradeSettings.Common));
            }
            else
            {
                return null;
            }
            return Expression.Lambda<Func<TradeSettings, object>>(Expression.Convert(Expression.Property(owner, name), typeof(object)), settings);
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
