/*
 * Data models for trade-screen settings and list wrappers. TradePersonConfig is the XML root
 * holding per-account layout records. Its Accounts setter drops null records, keeps the last
 * record for each Id, and falls back to a single Id "0" record. Both the XML array and the
 * Newtonsoft JSON path go through that setter. AccountConfig keeps most flags as bools but
 * serializes each one through a companion string property that writes lowercase text and parses
 * leniently. TradeSettings is a protobuf-net contract holding common, futures and option settings,
 * and the remaining classes are plain nested lists of version data.
 */
using ProtoBuf;
using System.Xml;
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// Wraps a parent-order list in one object; the list starts empty, so items can be added
    /// without a null check.
    /// </summary>
    public class ParentOrderListModel
    {
        public List<ParentOrder> ParentOrderList { get; set; } = new List<ParentOrder>();
    }

    /// <summary>
    /// Same wrapper pattern as the parent-order list, here for trade accounts.
    /// </summary>
    public class TradeAccountListModel
    {
        public List<TradeAccount> TradeAccounts { get; set; } = new List<TradeAccount>();
    }
    /// <summary>
    /// Same wrapper pattern, here for trade groups.
    /// </summary>
    public class TradeGroupListModel
    {
        public List<TradeGroup> TradeGroups { get; set; } = new List<TradeGroup>();
    }

    /// <summary>
    /// The XML root element is PersonConfig, and each account is written as one Account child
    /// element through AccountItems.
    /// </summary>
    [XmlRoot("PersonConfig")]
    public class TradePersonConfig
    {
        /// <summary>
        /// Starts as a fresh default list, so a freshly built config always holds the Id "0"
        /// account.
        /// </summary>
        private List<AccountConfig> _accounts = DefaultAccounts;

        /// <summary>
        /// XmlIgnore keeps accounts from being written twice in XML. For Newtonsoft JSON, Replace
        /// makes the deserializer build a new list and pass it to the setter, instead of appending
        /// loaded items to the existing default list. That way the dedup and fallback below run,
        /// and the default Id "0" record is not mixed into loaded data.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public List<AccountConfig> Accounts
        {
            // Never returns null, because the field starts non-null and the setter never stores
            // null.
            get
            {
                return _accounts;
            }
            // Example: input [a(Id "1"), null, b(Id "2"), c(Id "1")] drops the null, groups into
            // Id "1" {a, c} and Id "2" {b}, and keeps the last of each. The stored list is [c, b]:
            // groups come out in order of each Id's first appearance, so c takes a's place.
            set
            {
                var temp = value?.Where(r => r != null).GroupBy(r => r.Id).Select(r => r.Last()).ToList();
                // A null input, or one holding only nulls, leaves zero records and is replaced by
                // a fresh default list, so Accounts always holds at least one record.
                _accounts = temp == null || temp.Count == 0 ? DefaultAccounts : temp;
            }
        }

        /// <summary>
        /// The accounts as the XML file holds them: set once with every account read,
        /// so the setter above replaces the default list and drops repeated Ids.
        /// </summary>
        [XmlElement("Account")]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public AccountConfig[] AccountItems
        {
            // Builds a new array on each read; replacing a slot in it leaves Accounts unchanged,
            // though the AccountConfig objects in it are the same ones.
            get { return Accounts?.ToArray(); }
            // A null array becomes null here, and the setter turns that into the default list.
            set { Accounts = value?.ToList(); }
        }

        /// <summary>
        /// Expression-bodied, so every read builds a new list and a new AccountConfig; instances
        /// never share the default record.
        /// </summary>
        private static List<AccountConfig> DefaultAccounts => new List<AccountConfig> { new AccountConfig { Id = "0" } };
    }
    /// <summary>
    /// 账户布局设置
    /// </summary>
    public class AccountConfig
    {
        /// <summary>
        /// Written as the id attribute. This is the key TradePersonConfig uses to drop repeated
        /// records, and the default record uses "0".
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>
        /// 窗口布局
        /// </summary>
        [XmlElement("WindowSize")]
        public string WindowSize { get; set; }

        /// <summary>
        /// 窗口位置
        /// </summary>
        [XmlElement("WindowPoint")]
        public string WindowPoint { get; set; }

        /// <summary>
        /// 期权窗口布局
        /// </summary>
        [XmlElement("StockOptionWindowSize")]
        public string StockOptionWindowSize { get; set; }

        /// <summary>
        /// 期权窗口位置
        /// </summary>
        [XmlElement("StockOptionWindowPoint")]
        public string StockOptionWindowPoint { get; set; }

        /// <summary>
        /// 下单区域记忆高度Var
        /// </summary>
        [XmlElement("OrderWigetHeight")]
        public string OrderWidgetHeight { get; set; }

        /// <summary>
        /// 委托对话框索引记忆Var
        /// </summary>
        [XmlElement("TraderLayoutIndex")]
        public string TraderLayoutIndex { get; set; }

        /// <summary>
        /// 新版布局设置
        /// </summary>
        [XmlElement("TraderLayoutIndexNew")]
        public string TraderLayoutIndexNew { get; set; } = $"{TradeLayoutControlType.PositionBoard},{TradeLayoutControlType.SmartTradeBoard}";

        /// <summary>
        /// 条件编辑框记忆大小布局
        /// </summary>
        [XmlElement("ConditionLineSetWindowPoint")]
        public string ConditionLineSetWindowPoint { get; set; }

        /// <summary>
        /// 是否显示条件(停损)反条件下单提示框
        /// </summary>
        [XmlElement("IsShowReverseConditionTip")]
        public string IsShowReverseConditionTip { get; set; }

        /// <summary>
        /// 是否显示条件(停损)反条件下单提示框
        /// </summary>
        [XmlIgnore]
        public bool IsShowReverseConditionTipNew { get; set; }
        /// <summary>
        /// Each XmlIgnore bool in this class is carried in XML by a string property like this one;
        /// the element text is read and written through the string, never the bool.
        /// </summary>
        [XmlElement("IsShowReverseConditionTipNew")]
        public string IsShowReverseConditionTipNewString
        {
            get
            {
                // bool.ToString gives "True" or "False"; lowering yields "true" or "false", which
                // bool.TryParse reads back.
                return IsShowReverseConditionTipNew.ToString().ToLower();
            }
            set
            {
                // TryParse ignores case and surrounding whitespace. For any other text, such as
                // "yes", "1", empty or null, it sets the out value to false. Because the success
                // result is discarded, bad text and "false" both turn the flag off.
                _ = bool.TryParse(value, out bool defaultValue);
                IsShowReverseConditionTipNew = defaultValue;
            }
        }

        /// <summary>
        /// 软件
        /// </summary>
        [XmlElement("KeyBoardWindowPoint")]
        public string KeyBoardWindowPoint { get; set; }

        /// <summary>
        /// 展开键盘
        /// </summary>
        [XmlIgnore]
        public bool KeyBoardExpand { get; set; } = true;
        /// <summary>
        /// KeyBoardExpand starts true. If the element is missing, XmlSerializer never calls this
        /// setter and the flag stays true, but an element with unparsable text sets it false.
        /// </summary>
        [XmlElement("KeyBoardExpand")]
        public string KeyBoardExpandString
        {
            get
            {
                return KeyBoardExpand.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                KeyBoardExpand = defaultValue;
            }
        }

        /// <summary>
        /// 嵌入模式
        /// </summary>
        [XmlIgnore]
        public bool KeyBoardEmed { get; set; } = true;
        /// <summary>
        /// Same rule as KeyBoardExpand: the true default survives only when the element is absent.
        /// </summary>
        [XmlElement("KeyBoardEmed")]
        public string KeyBoardEmedString
        {
            get
            {
                return KeyBoardEmed.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                KeyBoardEmed = defaultValue;
            }
        }

        /// <summary>
        /// 点价左展开
        /// </summary>
        [XmlIgnore]
        public bool MouseOrderLeftExpand { get; set; }
        /// <summary>
        /// The default here is false, so a missing element and unparsable text both give false.
        /// </summary>
        [XmlElement("MouseOrderLeftExpand")]
        public string MouseOrderLeftExpandString
        {
            get
            {
                return MouseOrderLeftExpand.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                MouseOrderLeftExpand = defaultValue;
            }
        }

        /// <summary>
        /// 点价上展开
        /// </summary>
        [XmlIgnore]
        public bool MouseOrderTopExpand { get; set; }

        [XmlElement("MouseOrderTopExpand")]
        public string MouseOrderTopExpandString
        {
            get
            {
                return MouseOrderTopExpand.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                MouseOrderTopExpand = defaultValue;
            }
        }

        /// <summary>
        /// 点价最新价居中
        /// </summary>
        [XmlIgnore]
        public bool MouseOrderLastPriceIsCenter { get; set; }
        /// <summary>
        /// Same lowercase write and lenient read as the other flag pairs; the default is false.
        /// </summary>
        [XmlElement("MouseOrderLastPriceIsCenter")]
        public string MouseOrderLastPriceIsCenterString
        {
            get
            {
                return MouseOrderLastPriceIsCenter.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                MouseOrderLastPriceIsCenter = defaultValue;
            }
        }
        /// <summary>
        /// 点价表格类型
        /// </summary>
        [XmlElement("MouseOrderGridType")]
        public string MouseOrderGridType { get; set; }

        /// <summary>
        /// 点价开平
        /// </summary>
        [XmlElement("MouseOrderOpenClose")]
        public string MouseOrderOpenClose { get; set; }

        /// <summary>
        /// 点价交易指令
        /// </summary>
        [XmlElement("MouseOrderTradingInstructions")]
        public string MouseOrderTradingInstructions { get; set; }

        /// <summary>
        /// 隐蔽设置
        /// </summary>
        [XmlElement("MouseOrderInsure")]
        public string MouseOrderInsure { get; set; }

        /// <summary>
        /// 点价窗口位置
        /// </summary>
        [XmlElement("MouseWindowPoint")]
        public string MouseWindowPoint { get; set; }

        /// <summary>
        /// 点价窗口大小
        /// </summary>
        [XmlElement("MouseWindowSize")]
        public string MouseWindowSize { get; set; }

        /// <summary>
        /// 点价记忆表格列宽
        /// </summary>
        [XmlElement("MouseWindowColumnWidth")]
        public string MouseWindowColumnWidth { get; set; }

        /// <summary>
        /// 盘口设置
        /// </summary>
        [XmlIgnore]
        public bool SmartTradeNew { get; set; }
        /// <summary>
        /// The same pattern applies; an unparsable value clears the flag.
        /// </summary>
        [XmlElement("SmartTradeNew")]
        public string SmartTradeNewString
        {
            get
            {
                return SmartTradeNew.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                SmartTradeNew = defaultValue;
            }
        }

        /// <summary>
        /// Raw text with no parsing; the "0" default, like the "2" defaults below, stands only when
        /// the element is left out.
        /// </summary>
        [XmlElement("RepositionOrderInsure")]
        public string RepositionOrderInsure { get; set; } = "0";

        /// <summary>
        /// 重排顺序开平
        /// </summary>
        [XmlElement("RepositionOrderOpenInstructions")]
        public string RepositionOrderOpenInstructions { get; set; } = "2";

        /// <summary>
        /// 重排顺序交易指令
        /// </summary>
        [XmlElement("RepositionOrderCloseInstructions")]
        public string RepositionOrderCloseInstructions { get; set; } = "2";

        /// <summary>
        /// Unlike the bool pairs, this is a plain string, so whatever text the file holds is kept
        /// unchanged instead of being reduced to true or false.
        /// </summary>
        [XmlElement("IsShowMergeModeRedPoint")]
        public string IsShowMergeModeRedPoint { get; set; } = "true";

        /// <summary>
        /// The three FirstUse flags start true, so a new record, or one whose file lacks these
        /// elements, reads as a first use; only text parsing as true keeps them set once the
        /// element is present.
        /// </summary>
        [XmlIgnore]
        public bool FirstUseStopOrderTrade { get; set; } = true;
        [XmlElement("FirstUseStopOrderTrade")]
        public string FirstUseStopOrderTradeString
        {
            get
            {
                return FirstUseStopOrderTrade.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                FirstUseStopOrderTrade = defaultValue;
            }
        }

        [XmlIgnore]
        public bool FirstUseConditionTrade { get; set; } = true;
        [XmlElement("FirstUseConditionTrade")]
        public string FirstUseConditionTradeString
        {
            get
            {
                return FirstUseConditionTrade.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                FirstUseConditionTrade = defaultValue;
            }
        }

        [XmlIgnore]
        public bool FirstUseTradeDrawline { get; set; } = true;
        [XmlElement("FirstUseTradeDrawline")]
        public string FirstUseTradeDrawlineString
        {
            get
            {
                return FirstUseTradeDrawline.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                FirstUseTradeDrawline = defaultValue;
            }
        }

        /// <summary>
        /// IsSignedGridStrategy, IsShowHedgeTips and EmbedMode default to false, so absent and
        /// unparsable elements give the same result.
        /// </summary>
        [XmlIgnore]
        public bool IsSignedGridStrategy { get; set; }
        [XmlElement("IsSignedGridStrategy")]
        public string IsSignedGridStrategyString
        {
            get
            {
                return IsSignedGridStrategy.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                IsSignedGridStrategy = defaultValue;
            }
        }

        [XmlIgnore]
        public bool IsShowHedgeTips { get; set; }
        [XmlElement("IsShowHedgeTips")]
        public string IsShowHedgeTipsString
        {
            get
            {
                return IsShowHedgeTips.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                IsShowHedgeTips = defaultValue;
            }
        }

        [XmlIgnore]
        public bool EmbedMode { get; set; }
        [XmlElement("EmbedMode")]
        public string EmbedModeString
        {
            get
            {
                return EmbedMode.ToString().ToLower();
            }
            set
            {
                _ = bool.TryParse(value, out bool defaultValue);
                EmbedMode = defaultValue;
            }
        }

        /// <summary>
        /// Null by default; XmlSerializer writes no element for a null string, so a record that
        /// never set this value saves without MarketGear.
        /// </summary>
        [XmlElement("MarketGear")]
        public string MarketGear { get; set; }
    }


    /// <summary>
    /// protobuf-net contract with tags 1 to 3. Members are matched by tag number, not by name, so
    /// existing numbers must stay fixed.
    /// </summary>
    [ProtoContract]
    public class TradeSettings
    {
        /// <summary>
        /// Each section starts as a new object, so a freshly built TradeSettings has no null
        /// sections.
        /// </summary>
        [ProtoMember(1)]
        public CommonTradeSettings Common { get; set; } = new CommonTradeSettings();

        [ProtoMember(2)]
        public ProductTradeSettings Futures { get; set; } = new ProductTradeSettings();

        /// <summary>
        /// Option differs from Futures only in its two order-price defaults, both set to the text
        /// "市价"; Futures keeps the defaults of ProductTradeSettings itself.
        /// </summary>
        [ProtoMember(3)]
        public ProductTradeSettings Option { get; set; } = new ProductTradeSettings() { DefaultOrderPrice = "市价", DefaultCloseOrderPrice = "市价" };
    }

    /// <summary>
    /// Version data nested two levels deep: business types, each holding a list of modules with an
    /// integer version.
    /// </summary>
    public class UgcVersionConfigModel
    {

        public List<BizTypeModel> BizTypeList { get; set; } = new List<BizTypeModel>();
    }

    public class BizTypeModel
    {
        public string BizType { get; set; }

        /// <summary>
        /// Starts empty, so modules can be added without a null check.
        /// </summary>
        public List<ModuleModel> ModuleList { get; set; } = new List<ModuleModel>();
    }


    public class ModuleModel
    {
        public string Module { get; set; }

        /// <summary>
        /// A plain int with no range check here.
        /// </summary>
        public int Version { get; set; }
    }


}
