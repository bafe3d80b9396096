/*
 * Settings classes that XmlSerializer reads and writes for keyboard order shortcuts, the option
 * market order and the mouse order ladder. OtherKeysConfig holds one KeyConfig per keyboard
 * action, and each is stored as its own element with a single Key attribute. Every KeyConfig
 * property starts as an empty instance, so an element missing from the XML leaves an empty key
 * rather than null. OptionMarketConfigModel and MouseOrderConfigModel have no XML attributes, so
 * their elements take the property names.
 */
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// Both values are attributes on one element. Multiple stays 0 when its attribute is absent.
    /// </summary>
    public class PlusOrReduceMultipleConfig
    {
        [XmlAttribute("Key")]
        public string Key { get; set; } = string.Empty;

        [XmlAttribute("Multiple")]
        public double Multiple { get; set; }
    }

    /// <summary>
    /// Each action's element name comes from its XmlElement attribute, not the property name.
    /// Renaming a property alone leaves the stored XML unchanged, but changing an attribute string
    /// makes existing files lose that binding.
    /// </summary>
    public class OtherKeysConfig
    {
        [XmlElement("CancelAllOrders")]
        public KeyConfig CancelAllOrders { get; set; } = new KeyConfig();

        [XmlElement("OneKeyClosePosition")]
        public KeyConfig OneKeyClosePosition { get; set; } = new KeyConfig();

        [XmlElement("OneKeyBackhand")]
        public KeyConfig OneKeyBackhand { get; set; } = new KeyConfig();

        [XmlElement("OneKeyCloseAndCancel")]
        public KeyConfig OneKeyCloseAndCancel { get; set; } = new KeyConfig();

        [XmlElement("OneKeyLock")]
        public KeyConfig OneKeyLock { get; set; } = new KeyConfig();

        [XmlElement("FlatNetPosition")]
        public KeyConfig FlatNetPosition { get; set; } = new KeyConfig();

        [XmlElement("CancelBuyOrders")]
        public KeyConfig CancelBuyOrders { get; set; } = new KeyConfig();

        [XmlElement("CancelSellOrders")]
        public KeyConfig CancelSellOrders { get; set; } = new KeyConfig();

        [XmlElement("CancelFirstOrders")]
        public KeyConfig CancelFirstOrders { get; set; } = new KeyConfig();

        [XmlElement("CancelLastOrders")]
        public KeyConfig CancelLastOrders { get; set; } = new KeyConfig();

        [XmlElement("LimitPurchase")]
        public KeyConfig LimitPurchase { get; set; } = new KeyConfig();

        [XmlElement("SellLimit")]
        public KeyConfig SellLimit { get; set; } = new KeyConfig();

        [XmlElement("HandPlusOrReduce")]
        public KeyConfig HandPlusOrReduce { get; set; } = new KeyConfig();

        [XmlElement("SpecifiedQuantity")]
        public KeyConfig SpecifiedQuantity { get; set; } = new KeyConfig();

        [XmlElement("PlusOrReduceMultiple")]
        public KeyConfig PlusOrReduceMultiple { get; set; } = new KeyConfig();
    }

    /// <summary>
    /// An empty Key is the initial state for every binding in OtherKeysConfig.
    /// </summary>
    public class KeyConfig
    {
        [XmlAttribute("Key")]
        public string Key { get; set; } = string.Empty;
    }

    public class OptionMarketConfigModel
    {
        /// <summary>
        /// The list's order is the order the entries are kept in. The entries are matched as
        /// literal strings, so they must stay exactly as written.
        /// </summary>
        public List<string> MarketSortList { get; set; } = new List<string>() { "上期所", "郑商所", "大商所", "上能源", "广期所", "中金所", "上海证券交易所", "深圳证券交易所" };
    }

    public class MouseOrderConfigModel
    {
        /// <summary>
        /// Defaults to 1 when the setting has never been saved.
        /// </summary>
        public int MouseOrderSkip { get; set; } = 1;

        public bool MouseOrderIsShowTips { get; set; } = true;

        //鼠标下单界面（最近30天，涨停板，等)
        public bool MouseOrderIsShowNumber { get; set; } = true;

        /// <summary>
        /// The ladder's columns in their order, as MouseOrderColumnType numbers (comma-separated).
        /// </summary>
        public string MouseOrderColumns { get; set; } = "0,1,2,3,4,5,6";

        /// <summary>
        /// The futures dashboard's fields, as field ids (comma-separated; empty: its defaults).
        /// </summary>
        public string FutureDashKeys { get; set; } = string.Empty;
    }
}
