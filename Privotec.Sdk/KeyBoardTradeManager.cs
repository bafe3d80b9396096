using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Flight.Base;
using Privotec.Interface;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// The keyboard order: the user's bindings (users\&lt;account&gt;\KeyBoradTrade.xml, the file the
    /// data process's config service keeps), the keyboard-order window or panel that is open, and
    /// the dispatch of a key pressed in any window of the process to that window's
    /// ExecuteKeyBoardOrder while keyboard order is switched on.
    /// </summary>
    public static class KeyBoardTradeManager
    {
        private static KeyBoardOrderKeys _keys;
        private static bool _keyHandlerRegistered;

        /// <summary>
        /// The volume the keyboard-order window starts with.
        /// </summary>
        public static int Volumn { get; set; } = 1;

        /// <summary>
        /// The open keyboard-order window or panel (null when none is open).
        /// </summary>
        public static IKeyBoardOrder KeyBoardOrderUserControl { get; private set; }

        public static bool IsOpenKeyBoradOrder
        {
            get => Load().IsOpenKeyBoard;
            set
            {
                var model = Load();
                model.IsOpenKeyBoard = value;
                Save(model);
            }
        }

        public static KeyBoardOrderKeys KeyBoardOrderKeys => _keys ?? (_keys = ToKeys(Load()));

        public static void SetKeyBoardOrderUserControl(IKeyBoardOrder keyBoardOrder)
        {
            KeyBoardOrderUserControl = keyBoardOrder;
            if (!_keyHandlerRegistered)
            {
                _keyHandlerRegistered = true;
                EventManager.RegisterClassHandler(typeof(Window), Keyboard.PreviewKeyDownEvent, new KeyEventHandler(OnWindowPreviewKeyDown));
            }
        }

        public static void RemoveKeyBoardOrderUserControl()
        {
            KeyBoardOrderUserControl = null;
        }

        /// <summary>
        /// Writes the bindings and switches back to the file.
        /// </summary>
        public static void SaveKeyBoardOrderKeysConfig()
        {
            var model = Load();
            var keys = KeyBoardOrderKeys;
            model.IsAutoCancel = keys.IsAutoCancel;
            model.IsSetNewPriceCenter = keys.IsSetNewPriceCenter;
            model.IsShowKeyboardTips = keys.IsShowKeyboardTips;
            model.TradeKeys = new TradeKeysConfig
            {
                Purchaselimits = keys.Purchaselimits.Select(o => new PurchaseLimitConfig { Key = o.Key, OpenClose = o.OpenOrCloseEnum.ToString(), Price = o.OrderTypeEnum.ToString() }).ToList(),
                SellLimits = keys.SellLimits.Select(o => new SellLimitConfig { Key = o.Key, OpenClose = o.OpenOrCloseEnum.ToString(), Price = o.OrderTypeEnum.ToString() }).ToList(),
                HandPlusOrReduces = keys.HandPlusOrReduces.Select(o => new HandPlusOrReduceConfig { Key = o.Key, PlusOrReduce = o.HandPlusOrReduceEnum.ToString(), Hands = o.Hands }).ToList(),
                SpecifiedQuantitys = keys.SpecifiedQuantitys.Select(o => new SpecifiedQuantityConfig { Key = o.Key, Hands = o.Hands }).ToList(),
                PlusOrReduceMultiples = keys.PlusOrReduceMultiples.Select(o => new PlusOrReduceMultipleConfig { Key = o.Key, Multiple = o.Multiple }).ToList(),
            };
            foreach (var other in keys.OtherTradeBoardKeys)
            {
                if (typeof(OtherKeysConfig).GetProperty(other.KeyBoardOrderEnum.ToString())?.GetValue(model.TradeKeys.Others) is KeyConfig keyConfig)
                {
                    keyConfig.Key = other.Key ?? string.Empty;
                }
            }
            Save(model);
        }

        /// <summary>
        /// Back to the default bindings and switches (none bound), saved.
        /// </summary>
        public static void ResetConfig()
        {
            var model = new KeyBoardTradeConfigModel { IsOpenKeyBoard = Load().IsOpenKeyBoard };
            Save(model);
            _keys = ToKeys(model);
        }

        private static KeyBoardOrderKeys ToKeys(KeyBoardTradeConfigModel model)
        {
            var trade = model.TradeKeys ?? new TradeKeysConfig();
            var keys = new KeyBoardOrderKeys
            {
                IsAutoCancel = model.IsAutoCancel,
                IsSetNewPriceCenter = model.IsSetNewPriceCenter,
                IsShowKeyboardTips = model.IsShowKeyboardTips,
                Purchaselimits = trade.Purchaselimits.Select(o => new Purchaselimit { Key = o.Key, OpenOrCloseEnum = Parse(o.OpenClose, OpenOrClose.None), OrderTypeEnum = Parse(o.Price, KeyBoardOrderType.None) }).ToList(),
                SellLimits = trade.SellLimits.Select(o => new SellLimit { Key = o.Key, OpenOrCloseEnum = Parse(o.OpenClose, OpenOrClose.None), OrderTypeEnum = Parse(o.Price, KeyBoardOrderType.None) }).ToList(),
                HandPlusOrReduces = trade.HandPlusOrReduces.Select(o => new HandPlusOrReduce { Key = o.Key, HandPlusOrReduceEnum = Parse(o.PlusOrReduce, HandPlusOrReduceType.None), Hands = o.Hands }).ToList(),
                SpecifiedQuantitys = trade.SpecifiedQuantitys.Select(o => new SpecifiedQuantity { Key = o.Key, Hands = o.Hands }).ToList(),
                PlusOrReduceMultiples = trade.PlusOrReduceMultiples.Select(o => new PlusOrReduceMultiple { Key = o.Key, Multiple = o.Multiple }).ToList(),
            };
            foreach (var property in typeof(OtherKeysConfig).GetProperties())
            {
                if (property.GetValue(trade.Others ?? new OtherKeysConfig()) is KeyConfig keyConfig && !string.IsNullOrEmpty(keyConfig.Key)
                    && Enum.TryParse(property.Name, out KeyBoardOrder order))
                {
                    keys.OtherTradeBoardKeys.Add(new OtherTradeBoardKey { KeyBoardOrderEnum = order, Key = keyConfig.Key });
                }
            }
            return keys;
        }

        private static T Parse<T>(string text, T defaultValue) where T : struct
        {
            return Enum.TryParse(text, out T value) ? value : defaultValue;
        }

        /// <summary>
        /// The key text the bindings are recorded with: a letter or a digit (main or numeric pad).
        /// </summary>
        private static string KeyText(Key key)
        {
            if (key >= Key.A && key <= Key.Z) return key.ToString();
            if (key >= Key.D0 && key <= Key.D9) return ((int)(key - Key.D0)).ToString();
            if (key >= Key.NumPad0 && key <= Key.NumPad9) return ((int)(key - Key.NumPad0)).ToString();
            return null;
        }

        private static void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var target = KeyBoardOrderUserControl;
            var text = KeyText(e.Key);
            if (target == null || e.Handled || text == null || !IsOpenKeyBoradOrder)
            {
                return;
            }
            var keys = KeyBoardOrderKeys;
            KeyboardConfig config = keys.Purchaselimits.Find(o => o.Key == text) as KeyboardConfig
                ?? keys.SellLimits.Find(o => o.Key == text) as KeyboardConfig
                ?? keys.HandPlusOrReduces.Find(o => o.Key == text) as KeyboardConfig
                ?? keys.SpecifiedQuantitys.Find(o => o.Key == text) as KeyboardConfig
                ?? keys.PlusOrReduceMultiples.Find(o => o.Key == text) as KeyboardConfig
                ?? keys.OtherTradeBoardKeys.Find(o => o.Key == text);
            if (config != null)
            {
                target.ExecuteKeyBoardOrder(config, e);
            }
        }

        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "KeyBoradTrade.xml");

        private static KeyBoardTradeConfigModel _model;

        private static KeyBoardTradeConfigModel Load()
        {
            if (_model != null)
            {
                return _model;
            }
            try
            {
                if (File.Exists(FilePath))
                {
                    using (var stream = File.OpenRead(FilePath))
                    {
                        return _model = (KeyBoardTradeConfigModel)new XmlSerializer(typeof(KeyBoardTradeConfigModel)).Deserialize(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"KeyBoardTradeManager: {FilePath}: {ex.Message}");
            }
            return _model = new KeyBoardTradeConfigModel();
        }

        private static void Save(KeyBoardTradeConfigModel model)
        {
            _model = model;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                using (var stream = File.Create(FilePath))
                {
                    new XmlSerializer(typeof(KeyBoardTradeConfigModel)).Serialize(stream, model);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError($"KeyBoardTradeManager: {FilePath}: {ex.Message}");
            }
        }
    }
}
