/*
 * Keyboard-trading settings saved as XML under a KeyBoardOrder root and also as JSON. Each of the
 * four flags is a bool that XML skips. XML reads and writes a string twin instead, and JSON skips
 * the twin, so each format sees one copy. The twins write "true" or "false" and parse through
 * ParseBool, whose fallback matches each flag's initial value. TradeKeysConfig groups the key
 * bindings as lists under named wrapper elements.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Flight.Base
{
    [XmlRoot("KeyBoardOrder")]
    public class KeyBoardTradeConfigModel
    {
        [XmlIgnore()]
        public bool IsAutoCancel { get; set; } = false;

        [XmlIgnore()]
        public bool IsOpenKeyBoard { get; set; } = true;

        [XmlIgnore()]
        public bool IsSetNewPriceCenter { get; set; } = true;

        [XmlIgnore()]
        public bool IsShowKeyboardTips { get; set; } = true;

        [XmlElement("TradeKeys")]
        public TradeKeysConfig TradeKeys { get; set; } = new TradeKeysConfig();

        [XmlElement("IsOpenKeyBoard")]
        [JsonIgnore]
        public string IsOpenKeyBoardXml
        {
            get
            {
                return IsOpenKeyBoard ? "true" : "false";
            }
            set
            {
                // A blank element sets the flag to true, the same value as its initializer; a
                // missing element never calls this setter, so the initializer stays in place.
                IsOpenKeyBoard = ParseBool(value, true);
            }
        }

        [XmlElement("IsSetNewPriceCenter")]
        [JsonIgnore]
        public string IsSetNewPriceCenterXml
        {
            get
            {
                return IsSetNewPriceCenter ? "true" : "false";
            }
            set
            {
                IsSetNewPriceCenter = ParseBool(value, true);
            }
        }

        [XmlElement("IsShowKeyboardTips")]
        [JsonIgnore]
        public string IsShowKeyboardTipsXml
        {
            get
            {
                return IsShowKeyboardTips ? "true" : "false";
            }
            set
            {
                IsShowKeyboardTips = ParseBool(value, true);
            }
        }

        [XmlElement("IsAutoCancel")]
        [JsonIgnore]
        public string IsAutoCancelXml
        {
            get
            {
                return IsAutoCancel ? "true" : "false";
            }
            set
            {
                // IsAutoCancel is the only flag whose fallback is false, which matches its
                // initializer.
                IsAutoCancel = ParseBool(value, false);
            }
        }

        /// <summary>
        /// Checks in this order: blank text gives the default, then any text bool.TryParse accepts
        /// such as "True" or "false", then "1" and "0"; anything else also gives the default. For
        /// example, "0" gives false and "yes" gives defaultValue.
        /// </summary>
        static bool ParseBool(string value, bool defaultValue)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            if (bool.TryParse(value, out var result))
            {
                return result;
            }

            if (value == "1")
            {
                return true;
            }

            if (value == "0")
            {
                return false;
            }

            return defaultValue;
        }
    }

    public class TradeKeysConfig
    {
        /// <summary>
        /// Each list is written as a wrapper element, such as Purchaselimits, holding one child
        /// element, such as Purchaselimit, per entry.
        /// </summary>
        [XmlArray("Purchaselimits")]
        [XmlArrayItem("Purchaselimit")]
        public List<PurchaseLimitConfig> Purchaselimits { get; set; } = new List<PurchaseLimitConfig>();

        [XmlArray("SellLimits")]
        [XmlArrayItem("SellLimit")]
        public List<SellLimitConfig> SellLimits { get; set; } = new List<SellLimitConfig>();

        [XmlArray("HandPlusOrReduces")]
        [XmlArrayItem("HandPlusOrReduce")]
        public List<HandPlusOrReduceConfig> HandPlusOrReduces { get; set; } = new List<HandPlusOrReduceConfig>();

        [XmlArray("SpecifiedQuantitys")]
        [XmlArrayItem("SpecifiedQuantity")]
        public List<SpecifiedQuantityConfig> SpecifiedQuantitys { get; set; } = new List<SpecifiedQuantityConfig>();

        [XmlArray("PlusOrReduceMultiples")]
        [XmlArrayItem("PlusOrReduceMultiple")]
        public List<PlusOrReduceMultipleConfig> PlusOrReduceMultiples { get; set; } = new List<PlusOrReduceMultipleConfig>();

        [XmlElement("Others")]
        public OtherKeysConfig Others { get; set; } = new OtherKeysConfig();
    }

    public class PurchaseLimitConfig
    {
        /// <summary>
        /// Attributes missing from the XML keep these defaults: "None" for OpenClose and Price, and
        /// an empty Key.
        /// </summary>
        [XmlAttribute("OpenClose")]
        public string OpenClose { get; set; } = "None";

        [XmlAttribute("Price")]
        public string Price { get; set; } = "None";

        [XmlAttribute("Key")]
        public string Key { get; set; } = string.Empty;
    }

    /// <summary>
    /// Same shape as PurchaseLimitConfig; its entries differ only by the SellLimit element name
    /// that the list gives them.
    /// </summary>
    public class SellLimitConfig
    {
        [XmlAttribute("OpenClose")]
        public string OpenClose { get; set; } = "None";

        [XmlAttribute("Price")]
        public string Price { get; set; } = "None";

        [XmlAttribute("Key")]
        public string Key { get; set; } = string.Empty;
    }

    public class HandPlusOrReduceConfig
    {
        [XmlAttribute("PlusOrReduce")]
        public string PlusOrReduce { get; set; } = "None";

        /// <summary>
        /// Defaults to one hand when the attribute is missing.
        /// </summary>
        [XmlAttribute("Hands")]
        public int Hands { get; set; } = 1;

        [XmlAttribute("Key")]
        public string Key { get; set; } = string.Empty;
    }

    public class SpecifiedQuantityConfig
    {
        [XmlAttribute("Hands")]
        public int Hands { get; set; } = 1;

        [XmlAttribute("Key")]
        public string Key { get; set; } = string.Empty;
    }
}
