/*
 * Stores TradeSettings as JSON at one file path, and on construction migrates a legacy XML
 * settings file into that JSON file. Migration runs only when the JSON file does not exist yet and
 * users/setting.xml exists under the application base directory. It reads every field from child
 * elements of the XML root, using a built-in default for each missing or unparsable value, then
 * writes the result through Save. Load never throws: a missing, empty or unreadable JSON file
 * yields a fresh TradeSettings. Save reports null input to the caller, but it only logs I/O or
 * serialisation errors.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Flight.Base;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// 交易设置配置持久化器，使用 JSON 格式存储
    /// </summary>
    public class TradeSettingConfigPersister : IConfigPersister
    {
        /// <summary>
        /// Absolute path of the JSON file, fixed at construction.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// 配置类型
        /// </summary>
        public Type ConfigType => typeof(TradeSettings);

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath => _filePath;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public TradeSettingConfigPersister(string filePath)
        {
            // An empty path is rejected with ArgumentNullException as well as null.
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // The path is resolved before migration, because MigrateConfig checks whether this
            // exact file exists.
            _filePath = GetFullPath(filePath);

            // 尝试从旧 XML 格式迁移数据
            MigrateConfig();
        }

        /// <summary>
        /// 从旧的 XML 格式迁移配置到新的 JSON 格式
        /// </summary>
        private void MigrateConfig()
        {
            // 如果新文件已存在，不需要迁移
            if (File.Exists(_filePath))
                return;

            // 查找旧 XML 格式的配置文件
            var oldFilePath = GetFullPath("users/setting.xml");
            // With neither file present nothing is written, and Load returns defaults until
            // something is saved.
            if (!File.Exists(oldFilePath))
            {
                return;
            }

            var doc = new XmlDocument();
            // This call is not inside a try, so a malformed legacy file makes the constructor
            // throw.
            doc.Load(oldFilePath);

            // Starts from a new TradeSettings, so any property not read below keeps its
            // constructor value.
            var settings = new TradeSettings();

            // 加载通用设置
            LoadCommonSettings(doc, settings.Common);

            // 加载期货设置
            LoadProductSettings(doc, settings.Futures, "Future");

            // 加载期权设置
            LoadProductSettings(doc, settings.Option, "Option");

            // 保存迁移后的配置
            Save(settings);
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        public object Load()
        {
            try
            {
                // A missing file gives defaults but does not create the file.
                if (!File.Exists(_filePath))
                    return new TradeSettings();

                var json = File.ReadAllText(_filePath);
                // A deserialiser result of null, for example from empty JSON, also falls back to
                // defaults.
                return JsonHelper.DeserializeObjectByString<TradeSettings>(json) ?? new TradeSettings();
            }
            catch (Exception ex)
            {
                // A corrupt file is logged and left on disk; defaults are returned, and the next
                // Save overwrites the file.
                APMLogger.AddQuoteExceptionAndLocal(ex, "TradeSettingConfigPersister.Load", "");
                return new TradeSettings();
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="config">配置对象</param>
        public void Save(object config)
        {
            // A null argument is thrown before the try, so it reaches the caller; later failures
            // are only logged.
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            try
            {
                // 确保目录存在
                var directory = Path.GetDirectoryName(_filePath);
                // Creates missing parent folders, so a first save into a new folder works.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                // Any object is serialised; it is not checked to be a TradeSettings.
                var jsonContent = JsonHelper.SerializeObjectByModel(config);
                // Overwrites the whole file. A failure during the save that ends migration leaves
                // the JSON file absent, so migration is attempted again on the next construction.
                File.WriteAllText(_filePath, jsonContent);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "TradeSettingConfigPersister.Save", "");
            }
        }

        /// <summary>
        /// 加载通用设置
        /// </summary>
        private void LoadCommonSettings(XmlDocument doc, CommonTradeSettings common)
        {
            // Each key is a child element name of the XML root. The third argument is the value
            // used when the element is absent or, for numbers, unparsable.
            common.SoundNotify = GetBoolValue(doc, "Basic-SoundNotify", true);
            common.SoundType = GetStringValue(doc, "Basic-SoundType", "明亮");
            common.OrderWinPosition = GetBoolValue(doc, "Basic-OrderWinPosition", true);
            common.LinkCode = GetBoolValue(doc, "Basic-LinkCode", true);
            common.DoubleCllickOp = GetBoolValue(doc, "Basic-DoubleCllickOp", true);
            common.SuccessWindowTip = GetBoolValue(doc, "Basic-SuccessWindowTip", true);
            common.ClickMaxNum = GetBoolValue(doc, "Basic-ClickMaxNum", true);
            common.PlaceAnOrder = GetBoolValue(doc, "Basic-PlaceAnOrder", true);
            common.PositionDissection = GetBoolValue(doc, "Basic-PositionDissection", true);
            common.BigOrderSplit = GetBoolValue(doc, "Basic-BigOrderSplit", true);
            common.AutoOpenClose = GetBoolValue(doc, "Basic-AutoOpenClose", false);
            common.AutoCancelOrder = GetBoolValue(doc, "Basic-AutoCancelOrder", true);
            common.SwitchTradeWarn = GetBoolValue(doc, "Basic-SwitchTradeWarn", false);
            common.SecurityAutoComfirmSettlement = GetBoolValue(doc, "Security-AutoComfirmSettlement", false);
            common.SecurityTipRiskRate = GetBoolValue(doc, "Security-TipRiskRate", false);
            // A missing or non-numeric element gives 70.
            common.SecurityRiskRateLimit = GetIntValue(doc, "Security-RiskRateLimit", 70);
            common.MarketEquity = GetBoolValue(doc, "Basic-MarketEquity", true);
            // An element that is present but empty gives an empty string, not the default.
            common.LoginAccountID = GetStringValue(doc, "LoginAccountID", string.Empty);
            common.SecuritySearchLock = GetBoolValue(doc, "SecuritySearchLock", false);
            common.MainSmartTradeStatus = GetIntValue(doc, "MainSmartTradeStatus", 0);
            common.AutoStopTipShowTitleBar = GetBoolValue(doc, "AutoStopTipShowTitleBar", false);
            common.OverPriceTip = GetBoolValue(doc, "OverPriceTip", false);
            common.CondiOrderSigned = GetBoolValue(doc, "CondiOrderSigned", false);
            common.SmartTradeAgreement = GetIntValue(doc, "SmartTrade-Agreement", 1);
            common.StopCloseWindowWhenInsertOrder = GetBoolValue(doc, "Stop-CloseWindowWhenInsertOrder", false);
            common.StopLossWindowDefaultStopStrategy = GetStringValue(doc, "Stop-LossWindowDefaultStopStrategy", "限价止损止盈");
            common.AutoStopTipShowSettingPage = GetBoolValue(doc, "AutoStopTipShowSettingPage", false);
            common.FuturesRedPointShow = GetBoolValue(doc, "FuturesRedPointShow", false);
            common.FuturesStopOrderRedPointShow = GetBoolValue(doc, "FuturesStopOrderRedPointShow", false);
            common.GridStrategyStopNeedConfirm = GetBoolValue(doc, "Strategy-Grid-StopConfirm", true);
            common.GridStrategyAutoClosePosition = GetBoolValue(doc, "Strategy-Grid-AutoClosePosition", true);
            common.GridStrategyCloseOrderType = GetStringValue(doc, "Strategy-Grid-CloseOrderType", "");
            common.GridStrategyLastTestDate = GetStringValue(doc, "Strategy-Grid-TestDate", "");
            common.GridStrategyShowOrderLine = GetBoolValue(doc, "Strategy-Grid-OrderLine", false);
            common.GridStrategyShowPositionLine = GetBoolValue(doc, "Strategy-Grid-PosLine", false);
            common.StrategyRunningState = GetIntValue(doc, "Strategy-Running", 1);
            common.LastSymbolBeforeExit = GetStringValue(doc, "LastSymbol", "");
            common.NewSimulateMath = GetStringValue(doc, "SimulateMath-New", "");
            // Here every repeated DefaultLots-TypeLots element becomes one record. No exchange
            // attribute is named, so Exchange is not set.
            common.DefaultLotsPointSet = LoadVarietyPointRecords(doc, "DefaultLots-TypeLots", "variety", "lots");
            // The records take kind as the variety, value as the value and market as the exchange.
            common.OverPriceSet = LoadVarietyPointRecords(doc, "OverPrice-OverPriceSet", "kind", "value", "market");
            common.StopLossProfitPointSet = LoadVarietyPointRecords(doc, "Stop-LossProfitPointSet", "kind", "value", "market");
            common.StockOptionSecuritySearchLock = GetBoolValue(doc, "StockOptionSecuritySearchLock", false);
            common.StockSecuritySearchLock = GetBoolValue(doc, "StockSecuritySearchLock", false);
        }

        /// <summary>
        /// 加载品种点数记录列表，按子节点动态枚举
        /// </summary>
        private List<VarietyPointRecord> LoadVarietyPointRecords(XmlDocument doc, string nodeName, string varietyAttr, string valueAttr, string exchangeAttr = null)
        {
            // SelectNodes returns all child elements of the root with this name, in document
            // order, so several records share one element name.
            var list = new List<VarietyPointRecord>();
            var nodes = doc.DocumentElement?.SelectNodes(nodeName);
            if (nodes == null) return list;

            foreach (XmlNode node in nodes)
            {
                var record = new VarietyPointRecord();
                // A missing attribute gives an empty string rather than a skipped record.
                record.Variety = node.Attributes?[varietyAttr]?.Value ?? string.Empty;
                record.Value = node.Attributes?[valueAttr]?.Value ?? string.Empty;
                // Exchange is set only when an attribute name is supplied; otherwise the record
                // keeps its own default.
                if (!string.IsNullOrEmpty(exchangeAttr))
                    record.Exchange = node.Attributes?[exchangeAttr]?.Value ?? string.Empty;
                list.Add(record);
            }
            return list;
        }

        /// <summary>
        /// 加载品种设置
        /// </summary>
        private void LoadProductSettings(XmlDocument doc, ProductTradeSettings product, string productType)
        {
            // Keys are built from the product type; "Future" gives
            // "Basic-Future-DefaultOrderPrice" for the first field.
            var keyPrefix = $"Basic-{productType}-";

            // 基础配置
            product.DefaultOrderPrice = GetStringValue(doc, $"{keyPrefix}DefaultOrderPrice", "最新价");
            // Several defaults depend on the product type. Only "Future" gets the first default;
            // every other value, such as "Option", gets the second.
            product.DefaultCloseOrderPrice = GetStringValue(doc, $"{keyPrefix}DefaultCloseOrderPrice", productType == "Future" ? "对价" : "最新价");
            product.OrderConfirm = GetBoolValue(doc, $"{keyPrefix}Order-Confirm", false);
            // Defaults to true only for "Option"; the next field defaults to true only for
            // "Future".
            product.BackHandConfirm = GetBoolValue(doc, $"{keyPrefix}BackHand-Confirm", productType == "Option");
            product.ModifyPriceConfirm = GetBoolValue(doc, $"{keyPrefix}ModifyPrice-Confirm", productType == "Future");
            product.CloseAvailableConfirm = GetBoolValue(doc, $"{keyPrefix}CloseAvailable-Confirm", false);
            product.CancelConfirm = GetBoolValue(doc, $"{keyPrefix}Cancel-Confirm", false);
            // The default is the description text of an enum value: AvailableVolume for futures
            // and HoldingVolume otherwise.
            product.PointPositionListNum = GetStringValue(doc, $"{keyPrefix}PointPositionListNum", productType == "Future" ? ClosePositionVolumeType.AvailableVolume.GetDescription() : ClosePositionVolumeType.HoldingVolume.GetDescription());
            product.BackhandOrderType = GetStringValue(doc, $"{keyPrefix}BackhandOrderType", productType == "Future" ? "市价" : "对价");
            product.RatioPingCang = GetStringValue(doc, $"{keyPrefix}RatioPingCang", "最新价");
            product.AccountClearOrderType = GetStringValue(doc, $"{keyPrefix}AccountClearOrderType", productType == "Future" ? "市价" : "对价");
            product.FirstTypeList = GetStringValue(doc, $"{keyPrefix}FirstTypeList", string.Empty);
            product.ThreeKeyDoubleClickFastClose = GetBoolValue(doc, $"{keyPrefix}ThreeKey-DoubleClickFastClose", true);
            product.LockOrderType = GetStringValue(doc, $"{keyPrefix}LockOrderType", "最新价");

            // 手数配置
            var lotsKeyPrefix = $"DefaultLots-{productType}-";
            // One MoneyPercent element carries two attributes: value is the on/off flag and
            // percent is the amount.
            product.MoneyPercentEnabled = GetAttributeBoolValue(doc, $"{lotsKeyPrefix}MoneyPercent", "value", false);
            product.MoneyPercent = GetAttributeDecimalValue(doc, $"{lotsKeyPrefix}MoneyPercent", "percent", 0m);
            // Pipe-separated lists are kept as raw strings and are not split here.
            product.LotsMultiple = GetStringValue(doc, $"{lotsKeyPrefix}LotsMultiple", "1|2|3|5");
            product.LotsPercent = GetStringValue(doc, $"{lotsKeyPrefix}LotsPercent", "30|50|80|100");
            product.LotsType = GetIntValue(doc, $"{lotsKeyPrefix}LotsType", 0);
            product.GlobalPointsLots = GetIntValue(doc, $"{lotsKeyPrefix}Global-Point", 1);

            // 超价配置
            var overPriceKeyPrefix = $"OverPrice-{productType}-";
            product.OverPriceBasicPrice = GetStringValue(doc, $"{overPriceKeyPrefix}BasicPrice", "对手价");
            // Buy and sell points are two attributes of the same Global-Point element, each
            // defaulting to 1 on its own.
            product.OverPriceGlobalPointBuyOver = GetAttributeIntValue(doc, $"{overPriceKeyPrefix}Global-Point", "BuyOver", 1);
            product.OverPriceGlobalPointSellOver = GetAttributeIntValue(doc, $"{overPriceKeyPrefix}Global-Point", "SellOver", 1);

            // 追价配置
            var followPriceKeyPrefix = $"FollowPrice-{productType}-";
            product.FollowPriceTriggeringConditions = GetIntValue(doc, $"{followPriceKeyPrefix}FollowPriceTriggeringConditions", 3);
            product.FollowingPrice = GetStringValue(doc, $"{followPriceKeyPrefix}FollowingPrice", "阶梯追价");
            product.StopFollowPriceStep = GetStringValue(doc, $"{followPriceKeyPrefix}StopFollowPriceStep", "不终止");

            // 追止配置
            var stopKeyPrefix = $"Stop-{productType}-";
            // The element text must name a LimitStopBasePrice member, case-insensitively;
            // otherwise LastPrice is used.
            product.StopBasePrice = GetEnumModeValue<LimitStopBasePrice>(doc, $"{stopKeyPrefix}BasePrice", LimitStopBasePrice.LastPrice);
            product.StopOrderPriceType = GetStringValue(doc, $"{stopKeyPrefix}OrderPriceType", "对手价");
            product.StopProfitPriceType = GetStringValue(doc, $"{stopKeyPrefix}OrderPriceType-Profit", "对手价");
            product.StopAutoWhenOpen = GetBoolValue(doc, $"{stopKeyPrefix}AutoWhenOpen", false);
            product.ShowCreateStopWin = GetBoolValue(doc, $"{stopKeyPrefix}ShowCreateStopWin", true);
            product.ShowMotifyStopWin = GetBoolValue(doc, $"{stopKeyPrefix}ShowMotifyStopWin", true);
            product.DragCostStop = GetBoolValue(doc, $"{stopKeyPrefix}DragCostStop", true);
            product.StopValidCount = GetStringValue(doc, $"{stopKeyPrefix}ValidCount", "永久有效");
            product.StopDefaultStrategy = GetEnumModeValue<StopOrderType>(doc, $"{stopKeyPrefix}DefaultStrategy", StopOrderType.StopLossAndStopWin);
            // Loss and Profit are attributes of one Stop Global-Point element; either one missing
            // or non-numeric gives 10.
            product.LossGlobalPoint = GetAttributeIntValue(doc, $"{stopKeyPrefix}Global-Point", "Loss", 10);
            product.ProfitGlobalPoint = GetAttributeIntValue(doc, $"{stopKeyPrefix}Global-Point", "Profit", 10);

            // 条件单配置
            var condiKeyPrefix = $"Condi-{productType}-";
            product.CondiDefaultOrderType = GetStringValue(doc, $"{condiKeyPrefix}DefaultOrderType", "对手价");
            product.CondiExpire = GetStringValue(doc, $"{condiKeyPrefix}Expire", "永久有效");
            // The price limit switch defaults to on only for futures, and its unit comes from the
            // same element's priceUnit attribute.
            product.CondiPriceLimitEnabled = GetAttributeBoolValue(doc, $"{condiKeyPrefix}PriceLimit", "value", productType == "Future");
            product.CondiPriceLimitUnit = GetAttributeIntValue(doc, $"{condiKeyPrefix}PriceLimit", "priceUnit", 1);
        }

        #region XML 读取辅助方法

        private bool GetBoolValue(XmlDocument doc, string nodeName, bool defaultValue = false)
        {
            // The node name is used as an XPath relative to the root, so only direct child
            // elements are matched.
            var node = doc.DocumentElement?.SelectSingleNode(nodeName);
            if (node == null) return defaultValue;

            var value = node.InnerText;
            // Any casing of "true" gives true. Any other text, such as "1", "yes" or empty, gives
            // false and not the default; "yes" with a default of true still returns false.
            return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("True", StringComparison.OrdinalIgnoreCase);
        }

        private int GetIntValue(XmlDocument doc, string nodeName, int defaultValue = 0)
        {
            var node = doc.DocumentElement?.SelectSingleNode(nodeName);
            if (node == null) return defaultValue;

            // Non-numeric text such as "abc" or "" gives the default, not zero.
            return int.TryParse(node.InnerText, out var value) ? value : defaultValue;
        }

        private string GetStringValue(XmlDocument doc, string nodeName, string defaultValue = "")
        {
            var node = doc.DocumentElement?.SelectSingleNode(nodeName);
            // The default applies only when the element is absent; "<X></X>" returns "".
            return node?.InnerText ?? defaultValue;
        }

        private bool GetAttributeBoolValue(XmlDocument doc, string nodeName, string attrName, bool defaultValue = false)
        {
            var node = doc.DocumentElement?.SelectSingleNode(nodeName);
            // The default applies when the element or the attribute is missing.
            if (node?.Attributes?[attrName] == null) return defaultValue;

            var value = node.Attributes[attrName].Value;
            return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("True", StringComparison.OrdinalIgnoreCase);
        }

        private int GetAttributeIntValue(XmlDocument doc, string nodeName, string attrName, int defaultValue = 0)
        {
            var node = doc.DocumentElement?.SelectSingleNode(nodeName);
            if (node?.Attributes?[attrName] == null) return defaultValue;

            // An attribute that is present but non-numeric also gives the default.
            return int.TryParse(node.Attributes[attrName].Value, out var value) ? value : defaultValue;
        }

        private decimal GetAttributeDecimalValue(XmlDocument doc, string nodeName, string attrName, decimal defaultValue = 0m)
        {
            var node = doc.DocumentElement?.SelectSingleNode(nodeName);
            if (node?.Attributes?[attrName] == null) return defaultValue;

            // The text is parsed with the current culture's number format.
            return decimal.TryParse(node.Attributes[attrName].Value, out var value) ? value : defaultValue;
        }

        private T GetEnumModeValue<T>(XmlDocument doc, string nodeName, T defaultValue) where T : struct
        {
            var node = doc.DocumentElement?.SelectSingleNode(nodeName);
            if (node == null) return defaultValue;

            // Enum.TryParse also accepts numeric text. An unknown name gives the default.
            return Enum.TryParse<T>(node.InnerText, ignoreCase: true, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// 获取完整路径
        /// </summary>
        private string GetFullPath(string path)
        {
            // A relative path is resolved against the application base directory, not the current
            // working directory.
            if (Path.IsPathRooted(path))
                return path;

            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        #endregion
    }
}
