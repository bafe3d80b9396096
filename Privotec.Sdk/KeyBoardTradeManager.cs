/*
 * Keeps one cached KeyBoardOrderKeysConfig, loaded lazily from the current account's XML file and
 * written back whenever a switch or the whole set changes. Load maps the file's string-typed model
 * into typed key lists and Save maps them back, with enums stored by name and the other keys
 * matched to KeyBoardOrder members by property name. The open keyboard order control is set and
 * cleared by its owner and read by HotKeyRegister.
 */
using System.IO;
using System.Xml.Serialization;
using Flight.Base;
using Privotec.Interface;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// Keyboard order: its keys and switches, kept in users\&lt;account&gt;\KeyBoradTrade.xml (the
    /// KeyBoardTradeConfigModel file of the config service), the keyboard order control that is open
    /// (it gets the keys pressed, see HotKeyRegister) and the quantity it opens with.
    /// </summary>
    public static class KeyBoardTradeManager
    {
        private static KeyBoardOrderKeysConfig _keyBoardOrderKeys;

        public static KeyBoardOrderKeysConfig KeyBoardOrderKeys
        {
            get
            {
                // The first read loads from disk and caches the result. Later reads, even after
                // the account changes, return the cached instance until ResetConfig replaces it.
                return _keyBoardOrderKeys ??= Load(ConfigFilePath);
            }
        }

        public static bool IsOpenKeyBoradOrder
        {
            get => KeyBoardOrderKeys.IsOpenKeyBoard;
            // Each set writes the whole config to disk at once, so toggling keyboard order is
            // persisted without a separate save.
            set
            {
                KeyBoardOrderKeys.IsOpenKeyBoard = value;
                SaveKeyBoardOrderKeysConfig();
            }
        }

        /// <summary>
        /// The keyboard order control shown in a trade board, or null.
        /// </summary>
        public static IKeyBoardOrder KeyBoardOrderUserControl { get; private set; }

        /// <summary>
        /// The quantity the keyboard order window opens with.
        /// </summary>
        public static int Volumn { get; set; } = 1;

        /// <summary>
        /// Recomputed on every call from the current account. A null account drops that folder,
        /// giving users\KeyBoradTrade.xml under the program folder.
        /// </summary>
        public static string ConfigFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "KeyBoradTrade.xml");

        public static void SetKeyBoardOrderUserControl(IKeyBoardOrder keyBoardOrder)
        {
            KeyBoardOrderUserControl = keyBoardOrder;
        }

        public static void RemoveKeyBoardOrderUserControl()
        {
            KeyBoardOrderUserControl = null;
        }

        public static void SaveKeyBoardOrderKeysConfig()
        {
            Save(KeyBoardOrderKeys, ConfigFilePath);
        }

        /// <summary>
        /// Clears every key and puts the switches back to their defaults, and saves that.
        /// </summary>
        public static void ResetConfig()
        {
            // Replaces the cached instance rather than clearing its lists, so a caller still
            // holding the old object keeps the old keys.
            _keyBoardOrderKeys = new KeyBoardOrderKeysConfig();
            SaveKeyBoardOrderKeysConfig();
        }

        /// <summary>
        /// Reads the keys of a KeyBoardTradeConfigModel file; a missing or unreadable file gives the defaults.
        /// </summary>
        public static KeyBoardOrderKeysConfig Load(string filePath)
        {
            var keys = new KeyBoardOrderKeysConfig();
            if (!File.Exists(filePath))
            {
                return keys;
            }
            KeyBoardTradeConfigModel model;
            try
            {
                using (var stream = File.OpenRead(filePath))
                {
                    model = (KeyBoardTradeConfigModel)new XmlSerializer(typeof(KeyBoardTradeConfigModel)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                // A read failure is logged and the defaults are returned without rewriting the
                // file; the next save overwrites it.
                LogHelper.Quote.LogError($"键盘下单配置读取失败 {filePath}: {ex.Message}");
                return keys;
            }
            keys.IsOpenKeyBoard = model.IsOpenKeyBoard;
            keys.IsAutoCancel = model.IsAutoCancel;
            keys.IsSetNewPriceCenter = model.IsSetNewPriceCenter;
            keys.IsShowKeyboardTips = model.IsShowKeyboardTips;
            // A file without a TradeKeys element still loads its switches.
            var tradeKeys = model.TradeKeys ?? new TradeKeysConfig();
            // OpenClose and Price text that names no enum member becomes the member with value 0
            // (see ParseEnum).
            keys.Purchaselimits = tradeKeys.Purchaselimits.Select(o => new Purchaselimit { Key = o.Key, OpenOrCloseEnum = ParseEnum<OpenOrClose>(o.OpenClose), OrderTypeEnum = ParseEnum<KeyBoardOrderType>(o.Price) }).ToList();
            keys.SellLimits = tradeKeys.SellLimits.Select(o => new SellLimit { Key = o.Key, OpenOrCloseEnum = ParseEnum<OpenOrClose>(o.OpenClose), OrderTypeEnum = ParseEnum<KeyBoardOrderType>(o.Price) }).ToList();
            keys.HandPlusOrReduces = tradeKeys.HandPlusOrReduces.Select(o => new HandPlusOrReduce { Key = o.Key, Hands = o.Hands, HandPlusOrReduceEnum = ParseEnum<HandPlusOrReduceType>(o.PlusOrReduce) }).ToList();
            keys.SpecifiedQuantitys = tradeKeys.SpecifiedQuantitys.Select(o => new SpecifiedQuantity { Key = o.Key, Hands = o.Hands }).ToList();
            keys.PlusOrReduceMultiples = tradeKeys.PlusOrReduceMultiples.Select(o => new PlusOrReduceMultiple { Key = o.Key, Multiple = o.Multiple }).ToList();
            var others = tradeKeys.Others ?? new OtherKeysConfig();
            // Each property of OtherKeysConfig whose name is exactly a KeyBoardOrder member and
            // whose key is non-empty becomes one OtherTradeBoardKey bound to that member. For
            // example, such a property holding Key "F2" yields its member bound to "F2".
            // Properties with other names or empty keys are skipped.
            foreach (var property in typeof(OtherKeysConfig).GetProperties())
            {
                var key = (property.GetValue(others) as KeyConfig)?.Key;
                if (!string.IsNullOrEmpty(key) && Enum.TryParse(property.Name, out KeyBoardOrder order))
                {
                    keys.OtherTradeBoardKeys.Add(new OtherTradeBoardKey { Key = key, KeyBoardOrderEnum = order });
                }
            }
            return keys;
        }

        public static void Save(KeyBoardOrderKeysConfig keys, string filePath)
        {
            // The mapping below writes into model.TradeKeys and its Others without creating them,
            // so it relies on the model's constructor to supply both.
            var model = new KeyBoardTradeConfigModel
            {
                IsOpenKeyBoard = keys.IsOpenKeyBoard,
                IsAutoCancel = keys.IsAutoCancel,
                IsSetNewPriceCenter = keys.IsSetNewPriceCenter,
                IsShowKeyboardTips = keys.IsShowKeyboardTips,
            };
            // Null keys are written as empty strings and enums by member name, which ParseEnum
            // reads back on Load.
            model.TradeKeys.Purchaselimits = keys.Purchaselimits.Select(o => new PurchaseLimitConfig { Key = o.Key ?? string.Empty, OpenClose = o.OpenOrCloseEnum.ToString(), Price = o.OrderTypeEnum.ToString() }).ToList();
            model.TradeKeys.SellLimits = keys.SellLimits.Select(o => new SellLimitConfig { Key = o.Key ?? string.Empty, OpenClose = o.OpenOrCloseEnum.ToString(), Price = o.OrderTypeEnum.ToString() }).ToList();
            model.TradeKeys.HandPlusOrReduces = keys.HandPlusOrReduces.Select(o => new HandPlusOrReduceConfig { Key = o.Key ?? string.Empty, Hands = o.Hands, PlusOrReduce = o.HandPlusOrReduceEnum.ToString() }).ToList();
            model.TradeKeys.SpecifiedQuantitys = keys.SpecifiedQuantitys.Select(o => new SpecifiedQuantityConfig { Key = o.Key ?? string.Empty, Hands = o.Hands }).ToList();
            model.TradeKeys.PlusOrReduceMultiples = keys.PlusOrReduceMultiples.Select(o => new PlusOrReduceMultipleConfig { Key = o.Key ?? string.Empty, Multiple = o.Multiple }).ToList();
            foreach (var property in typeof(OtherKeysConfig).GetProperties())
            {
                // Only the first OtherTradeBoardKey for a given action is written. A property
                // whose action has no binding keeps the key the fresh model starts with.
                var other = Enum.TryParse(property.Name, out KeyBoardOrder order) ? keys.OtherTradeBoardKeys.Find(o => o.KeyBoardOrderEnum == order) : null;
                if (other != null && property.GetValue(model.TradeKeys.Others) is KeyConfig keyConfig)
                {
                    keyConfig.Key = other.Key ?? string.Empty;
                }
            }
            // Creates the account folder first so that the first save for a new account does not
            // fail.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            using (var stream = File.Create(filePath))
            {
                new XmlSerializer(typeof(KeyBoardTradeConfigModel)).Serialize(stream, model);
            }
        }

        private static T ParseEnum<T>(string value) where T : struct
        {
            // Parsing is case-sensitive. Null, empty or unknown text gives default(T), the member
            // with value 0, so a bad value in the file loads as that member instead of failing.
            return Enum.TryParse(value, out T result) ? result : default;
        }
    }
}
