/*
 * Holds the hotkey settings that are read from and written to an XML file with root element
 * MyHotKey. That file is split into four sections: per-action key assignments in HotKeyConfig, a
 * conflict-check flag, per-category enable flags, and guidance display flags. Each HotkeyEnum
 * member carries a HotKeyDescriptorAttribute. CreatDefaultHotKeyConfig walks the enum, reads that
 * attribute, and passes each global member's name and default key to SetHotKeyConfigValue.
 * SetHotKeyConfigValue finds the HotKeyConfig property with that exact name by reflection and
 * assigns a new StringXmlElement. So an enum member name, a HotKeyConfig property name and its
 * XmlElement name together form one link that must stay in step.
 */
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// Pairs a hotkey enum value with its assigned key text for global registration.
    /// </summary>
    public class GlobalHotKeyModel
    {
        /// <summary>
        /// A new instance holds the enum's zero value here and null in GlobalHotKeyValue until both
        /// are set, so readers should not assume a key is assigned.
        /// </summary>
        public HotkeyEnum GlobalHotkeyEnum { get; set; }
        /// <summary>
        /// This is kept as raw text with no parsing or validation in this class, so its format is
        /// whatever the registration code expects.
        /// </summary>
        public string GlobalHotKeyValue { get; set; }
        public bool GlobalEnable { get; set; } // 暂时没有用
    }

    /// <summary>
    /// Placed on each HotkeyEnum field; CreatDefaultHotKeyConfig reads DefaultKey and IsGlobal from
    /// it by reflection, so every enum member needs this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HotKeyDescriptorAttribute : Attribute
    {
        /// <summary>
        /// Every property has a private setter, so its values come only from the constructor
        /// arguments written on the enum field and cannot change at run time.
        /// </summary>
        public bool IsUserControlEnable { get; private set; }
        /// <summary>
        /// This is the only flag CreatDefaultHotKeyConfig consults: a member with isGlobal false
        /// gets no default, and its HotKeyConfig entry stays null in a freshly built model.
        /// </summary>
        public bool IsGlobal { get; private set; }
        public KeyTypeEnum KeyType { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// This string is copied unchanged into StringXmlElement.Value by CreatDefaultHotKeyConfig,
        /// so an empty or null default here becomes the stored default.
        /// </summary>
        public string DefaultKey { get; private set; }
        public bool IsTextBox { get; private set; }
        public bool IsSystemHotkey { get; private set; }

        /// <summary>
        /// Only the default key, key type and description are required; the flags default to a
        /// user-editable, global, text-box hotkey that is not a system hotkey.
        /// </summary>
        public HotKeyDescriptorAttribute(string defaultKey, KeyTypeEnum keyType, string description, bool isUserControlEnable = true, bool isGlobal = true, bool isTextBox = true, bool isSystemHotkey = false)
        {
            // Each argument is stored exactly as given, with no checks, so a null description or
            // default key passes straight through to readers.
            IsUserControlEnable = isUserControlEnable;
            Description = description;
            IsGlobal = isGlobal;
            DefaultKey = defaultKey;
            KeyType = keyType;
            IsTextBox = isTextBox;
            IsSystemHotkey = isSystemHotkey;
        }
    }

    /// <summary>
    /// The XML root element is named MyHotKey rather than after the class, so XmlSerializer throws
    /// InvalidOperationException when deserializing a file whose root element has any other name.
    /// </summary>
    [XmlRoot("MyHotKey")]
    public class MyHotKeyModel
    {
        /// <summary>
        /// Builds a configuration holding the attribute default for every global hotkey; non-global
        /// entries stay null in HotKeyConfig.
        /// </summary>
        public static MyHotKeyModel CreatDefaultHotKeyConfig()
        {
            // The property initializers already create non-null HotKeyConfig, ConfilictChecked,
            // KeyTypeEnableConfig and Guidance objects, but every StringXmlElement inside
            // HotKeyConfig starts null and only the loop below fills some of them.
            MyHotKeyModel myHotKeyModel = new MyHotKeyModel();

            // Each value is turned back into a name with ToString, so two enum members sharing one
            // numeric value resolve to the same name and field, and that field is processed twice.
            foreach (HotkeyEnum item in Enum.GetValues(typeof(HotkeyEnum)))
            {
                // GetCustomAttributes returns an empty array when the attribute is missing, so
                // att[0] throws IndexOutOfRangeException for an enum member without it.
                var att = item.GetType().GetField(item.ToString()).GetCustomAttributes(typeof(HotKeyDescriptorAttribute), true) as HotKeyDescriptorAttribute[];
                // Only the first attribute is read; AttributeUsage leaves AllowMultiple at its
                // default of false, so a field can carry at most one HotKeyDescriptorAttribute
                // anyway.
                if (att[0].IsGlobal)
                {
                    // The enum member name is used as the property name, so a HotKeyConfig
                    // property must match it exactly; a member with no matching property is
                    // skipped silently.
                    SetHotKeyConfigValue(myHotKeyModel, item.ToString(), att[0].DefaultKey);
                }
            }
            // In the returned model the other sections keep their initializer values: IsChecked is
            // empty, every KeyTypeItem is enabled ("True"), and the three Guidance flags are null.
            return myHotKeyModel;
        }

        /// <param name="model"></param>
        /// <param name="propertyName">属性名称</param>
        /// <param name="value">属性值</param>
        public static void SetHotKeyConfigValue(MyHotKeyModel model, string propertyName, string value)
        {
            // Every guard in this method returns silently, so a caller cannot tell whether the
            // value was applied; a null model, empty name or unmatched property all look the same
            // as success.
            if (model == null) return;
            // The HotKeyConfig property is looked up by this string, so renaming that property
            // makes every call return early and do nothing.
            var configPropertyName = "HotKeyConfig";
            // This check runs before any reflection, so a null or empty name costs nothing and
            // never reaches GetProperty.
            if (string.IsNullOrEmpty(propertyName)) return;

            // The lookup runs on the runtime type of model and finds only public instance
            // properties, which HotKeyConfig is.
            var hotKeyConfigPro = model.GetType().GetProperty(configPropertyName);
            if (hotKeyConfigPro == null) return;

            // HotKeyConfig is created by its initializer, so it is null here only if something has
            // assigned null to it after construction.
            var hotKeyConfigOjb = hotKeyConfigPro.GetValue(model);
            if (hotKeyConfigOjb == null) return;

            // GetProperty matches the name case-sensitively, so a mismatch in case is treated the
            // same as a missing property.
            var kayPro = hotKeyConfigOjb.GetType().GetProperty(propertyName);
            // Example: "BossKey" finds HotKeyConfig.BossKey and assigns it, while "bossKey" finds
            // nothing and returns here. If a matched property were not assignable from
            // StringXmlElement, SetValue would throw ArgumentException; every HotKeyConfig
            // property shown is a StringXmlElement.
            if (kayPro == null) return;
            // Replaces the whole element rather than editing it, so any other data the old element
            // held is discarded.
            kayPro.SetValue(hotKeyConfigOjb, new StringXmlElement() { Value = value });
        }

        /// <summary>
        /// The initializer means a stored file without this element still deserializes to a
        /// non-null HotKeyConfig, because the serializer only replaces properties whose elements it
        /// finds.
        /// </summary>
        [XmlElement("HotKeyConfig")]
        public HotKeyConfig HotKeyConfig { get; set; } = new HotKeyConfig();

        /// <summary>
        /// The element name is spelled exactly as in existing files and must stay that way; the XML
        /// element name and the C# type name are the same text, but only the XmlElement value
        /// decides what is read.
        /// </summary>
        [XmlElement("ConfilictChecked")]
        public ConfilictChecked ConfilictChecked { get; set; } = new ConfilictChecked();

        /// <summary>
        /// When this element is absent, every category in the default instance reports enabled, so
        /// a missing section turns all key types on rather than off.
        /// </summary>
        [XmlElement("KeyTypeEnableConfig")]
        public KeyTypeEnableConfig KeyTypeEnableConfig { get; set; } = new KeyTypeEnableConfig();

        /// <summary>
        /// When this element is absent, the default Guidance instance is kept, and its three flags
        /// remain null, so readers must handle null flags.
        /// </summary>
        [XmlElement("Guidance")]
        public Guidance Guidance { get; set; } = new Guidance();
    }

    /// <summary>
    /// Element names are the stored XML keys; renaming an XmlElement value makes previously saved
    /// assignments load as null. Entries left null by the defaults fall back to null after reading
    /// too.
    /// </summary>
    public class HotKeyConfig
    {
        /// <summary>
        /// 返回上一组品种
        /// </summary>
        [XmlElement("GroupReturnBackList")]
        public StringXmlElement GroupReturnBackList { get; set; }
        /// <summary>
        /// Like every entry in this class, this has no initializer, so it is null unless the file
        /// supplies it or SetHotKeyConfigValue assigns it by this exact property name.
        /// </summary>
        [XmlElement("TrendChangeSecurity")]
        public StringXmlElement TrendChangeSecurity { get; set; }
        [XmlElement("ScalingKLine")]
        public StringXmlElement ScalingKLine { get; set; }

        #region L1热键设定界面的键位设置,历史本地提示静态变量对应
        /// <summary>
        /// This block matches the key settings on the L1 hotkey screen and the static fields used
        /// for its history-based local hints.
        /// </summary>
        [XmlElement("BossKey")]
        public StringXmlElement BossKey { get; set; }
        /// <summary>
        /// From here on, each property name doubles as the string SetHotKeyConfigValue matches
        /// against a HotkeyEnum member name, so renaming one here breaks default assignment for
        /// that member without any error.
        /// </summary>
        [XmlElement("PkPositionVisible")]
        public StringXmlElement PkPositionVisible { get; set; }
        [XmlElement("FullScreenDisplay")]
        public StringXmlElement FullScreenDisplay { get; set; }
        [XmlElement("KeyboardWizard")]
        public StringXmlElement KeyboardWizard { get; set; }
        [XmlElement("MeasurementTool")]
        public StringXmlElement MeasurementTool { get; set; }
        [XmlElement("ScreenShotShare")]
        public StringXmlElement ScreenShotShare { get; set; }
        [XmlElement("ShowPositionAnalysis")]
        public StringXmlElement ShowPositionAnalysis { get; set; }
        [XmlElement("BelongBlock")]
        public StringXmlElement BelongBlock { get; set; }
        [XmlElement("SecurityNote")]
        public StringXmlElement SecurityNote { get; set; }
        [XmlElement("FrountFuQuan")]
        public StringXmlElement FrountFuQuan { get; set; }
        [XmlElement("BackFuQuan")]
        public StringXmlElement BackFuQuan { get; set; }
        [XmlElement("FloatWindowShow")]
        public StringXmlElement FloatWindowShow { get; set; }
        [XmlElement("ReturnBackToFavouritePage")]
        public StringXmlElement ReturnBackToFavouritePage { get; set; }
        [XmlElement("InsertFavouritePage")]
        public StringXmlElement InsertFavouritePage { get; set; }
        [XmlElement("DeleteFavouritePage")]
        public StringXmlElement DeleteFavouritePage { get; set; }
        [XmlElement("HistoryKLine")]
        public StringXmlElement HistoryKLine { get; set; }
        [XmlElement("MoveDown")]
        public StringXmlElement MoveDown { get; set; }
        [XmlElement("MoveUp")]
        public StringXmlElement MoveUp { get; set; }
        [XmlElement("MoveRight")]
        public StringXmlElement MoveRight { get; set; }
        [XmlElement("MoveLeft")]
        public StringXmlElement MoveLeft { get; set; }
        [XmlElement("CloseClient")]
        public StringXmlElement CloseClient { get; set; }
        [XmlElement("PageUp")]
        public StringXmlElement PageUp { get; set; }
        [XmlElement("PageDown")]
        public StringXmlElement PageDown { get; set; }
        [XmlElement("TransactionDetails")]
        public StringXmlElement TransactionDetails { get; set; }
        [XmlElement("PriceDistribution")]
        public StringXmlElement PriceDistribution { get; set; }
        [XmlElement("ShangZhengIndex")]
        public StringXmlElement ShangZhengIndex { get; set; }
        [XmlElement("ShenZhengIndex")]
        public StringXmlElement ShenZhengIndex { get; set; }
        [XmlElement("SecurityInfoF10")]
        public StringXmlElement SecurityInfoF10 { get; set; }
        [XmlElement("HSARanking")]
        public StringXmlElement HSARanking { get; set; }
        [XmlElement("SHARanking")]
        public StringXmlElement SHARanking { get; set; }
        [XmlElement("SZARanking")]
        public StringXmlElement SZARanking { get; set; }
        [XmlElement("HSAFutureRanking")]
        public StringXmlElement HSAFutureRanking { get; set; }
        [XmlElement("SHAFutureRanking")]
        public StringXmlElement SHAFutureRanking { get; set; }
        [XmlElement("SZAFutureRanking")]
        public StringXmlElement SZAFutureRanking { get; set; }
        [XmlElement("HSPlate")]
        public StringXmlElement HSPlate { get; set; }
        /// <summary>
        /// Each chart period from one minute to one year has its own entry, so a new period needs a
        /// new property here with a matching XmlElement name.
        /// </summary>
        [XmlElement("M1Kline")]
        public StringXmlElement M1Kline { get; set; }
        [XmlElement("M5Kline")]
        public StringXmlElement M5Kline { get; set; }
        [XmlElement("M15Kline")]
        public StringXmlElement M15Kline { get; set; }
        [XmlElement("M30Kline")]
        public StringXmlElement M30Kline { get; set; }
        [XmlElement("M60Kline")]
        public StringXmlElement M60Kline { get; set; }
        [XmlElement("DayKline")]
        public StringXmlElement DayKline { get; set; }
        [XmlElement("WeekKline")]
        public StringXmlElement WeekKline { get; set; }
        [XmlElement("MonthKline")]
        public StringXmlElement MonthKline { get; set; }
        [XmlElement("SeasKline")]
        public StringXmlElement SeasKline { get; set; }
        [XmlElement("YearKline")]
        public StringXmlElement YearKline { get; set; }
        
        /// <summary>
        /// The trade-window entries follow; names such as MaiginMonitoring are matched as literal
        /// strings by both the XML reader and the reflection lookup, so keep them exactly as
        /// written.
        /// </summary>
        [XmlElement("TradeToolBarVisible")]
        public StringXmlElement TradeToolBarVisible { get; set; }
        [XmlElement("KeyBoardOrder")]
        public StringXmlElement KeyBoardOrder { get; set; }
        [XmlElement("MouseOrder")]
        public StringXmlElement MouseOrder { get; set; }
        [XmlElement("AccountAndPassword")]
        public StringXmlElement AccountAndPassword { get; set; }
        [XmlElement("MaiginMonitoring")]
        public StringXmlElement MaiginMonitoring { get; set; }
        [XmlElement("BankTransfer")]
        public StringXmlElement BankTransfer { get; set; }
        [XmlElement("TradeEmbedded")]
        public StringXmlElement TradeEmbedded { get; set; }
        [XmlElement("TradeLayout")]
        public StringXmlElement TradeLayout { get; set; }
        [XmlElement("TradeRefresh")]
        public StringXmlElement TradeRefresh { get; set; }
        [XmlElement("TradeSetting")]
        public StringXmlElement TradeSetting { get; set; }
        [XmlElement("TradeSwitch")]
        public StringXmlElement TradeSwitch { get; set; }
        [XmlElement("TradeLockTextBox")]
        public StringXmlElement TradeLockTextBox { get; set; }
        [XmlElement("TradeRecover")]
        public StringXmlElement TradeRecover { get; set; }
        [XmlElement("TradeMainWindowVisible")]
        public StringXmlElement TradeMainWindowVisible { get; set; }
        [XmlElement("CloseTradeMainWindow")]
        public StringXmlElement CloseTradeMainWindow { get; set; }
        [XmlElement("TradeCondition")]
        public StringXmlElement TradeCondition { get; set; }
        [XmlElement("TradeDrawLine")]
        public StringXmlElement TradeDrawLine { get; set; }
        [XmlElement("TradeStopLoss")]
        public StringXmlElement TradeStopLoss { get; set; }
        [XmlElement("DiyArbitrageTrade")]
        public StringXmlElement DiyArbitrageTrade { get; set; }
        [XmlElement("StrategyManagement")]
        public StringXmlElement StrategyManagement { get; set; }
        [XmlElement("DeleteStopLine")]
        public StringXmlElement DeleteStopLine { get; set; }
        /// <summary>
        /// The spelling of this property is part of both the stored XML key and the name matched by
        /// reflection, so it must match the enum member character for character.
        /// </summary>
        [XmlElement("MotifyStopLine")]
        public StringXmlElement MotifyStopLine { get; set; }
        [XmlElement("LockStopLine")]
        public StringXmlElement LockStopLine { get; set; }
        [XmlElement("OpenDrawLineTool")]
        public StringXmlElement OpenDrawLineTool { get; set; }
        [XmlElement("DrawLineWarning")]
        public StringXmlElement DrawLineWarning { get; set; }
        [XmlElement("DrawlineUndo")]
        public StringXmlElement DrawlineUndo { get; set; }
        [XmlElement("DrawlineCopy")]
        public StringXmlElement DrawlineCopy { get; set; }
        [XmlElement("DrawlineHide")]
        public StringXmlElement DrawlineHide { get; set; }
        [XmlElement("DrawlineDelete")]
        public StringXmlElement DrawlineDelete { get; set; }
        [XmlElement("DrawlineLock")]
        public StringXmlElement DrawlineLock { get; set; }
        [XmlElement("DrawlineShowProperty")]
        public StringXmlElement DrawlineShowProperty { get; set; }
        [XmlElement("DrawlineContinue")]
        public StringXmlElement DrawlineContinue { get; set; }
        [XmlElement("KLineReverseSwitch")]
        public StringXmlElement KLineReverseSwitch { get; set; }
        [XmlElement("ChangeMAShow")]
        public StringXmlElement ChangeMAShow { get; set; }
        /// <summary>
        /// There is one entry per grid size (4, 9, 16 and 25); a new size needs both a property
        /// here and a same-named enum member to get a default.
        /// </summary>
        [XmlElement("GroupMultipleOf4")]
        public StringXmlElement GroupMultipleOf4 { get; set; }
        [XmlElement("GroupMultipleOf9")]
        public StringXmlElement GroupMultipleOf9 { get; set; }
        [XmlElement("GroupMultipleOf16")]
        public StringXmlElement GroupMultipleOf16 { get; set; }
        [XmlElement("GroupMultipleOf25")]
        public StringXmlElement GroupMultipleOf25 { get; set; }
        [XmlElement("ShowMutilPeriod")]
        public StringXmlElement ShowMutilPeriod { get; set; }
        [XmlElement("HideMainTarget")]
        public StringXmlElement HideMainTarget { get; set; }
        [XmlElement("SwitchKLineAssistantTarget")]
        public StringXmlElement SwitchKLineAssistantTarget { get; set; }
        [XmlElement("ReverseSwitchKLineAssistantTarget")]
        public StringXmlElement ReverseSwitchKLineAssistantTarget { get; set; }
        [XmlElement("HideAssistantTarget")]
        public StringXmlElement HideAssistantTarget { get; set; }
        [XmlElement("SecuritiesOfSuperposition")]
        public StringXmlElement SecuritiesOfSuperposition { get; set; }
        [XmlElement("SwitchKLineMainTarget")]
        public StringXmlElement SwitchKLineMainTarget { get; set; }
        [XmlElement("ReverseSwitchKLineMainTarget")]
        public StringXmlElement ReverseSwitchKLineMainTarget { get; set; }
        [XmlElement("AxisOverTurn")]
        public StringXmlElement AxisOverTurn { get; set; }
        [XmlElement("TrendAxisType")]
        public StringXmlElement TrendAxisType { get; set; }
        [XmlElement("TrendSwitchToCandle")]
        public StringXmlElement TrendSwitchToCandle { get; set; }
        /// <summary>
        /// This is the last entry inside the L1 region; entries after the region are stored and
        /// matched by name in the same way.
        /// </summary>
        [XmlElement("SwitchKLinePeroid")]
        public StringXmlElement SwitchKLinePeroid { get; set; }

        #endregion

        /// <summary>
        /// The linkage entries sit outside the L1 region, but serialization and
        /// SetHotKeyConfigValue treat them the same as the entries inside it.
        /// </summary>
        [XmlElement("CrossLineLinkage")]
        public StringXmlElement CrossLineLinkage { get; set; }
        [XmlElement("SecurityLinkage")]
        public StringXmlElement SecurityLinkage { get; set; }
        [XmlElement("PeriodLinkage")]
        public StringXmlElement PeriodLinkage { get; set; }
        [XmlElement("TimeLinkage")]
        public StringXmlElement TimeLinkage { get; set; }
        [XmlElement("TimeRangeLinkage")]
        public StringXmlElement TimeRangeLinkage { get; set; }

        /// <summary>
        /// The replay entries are stored like every other entry, so a file written before they
        /// existed loads them as null.
        /// </summary>
        [XmlElement("ReplayStartOrPause")]
        public StringXmlElement ReplayStartOrPause { get; set; }
        [XmlElement("ReplayFastForward")]
        public StringXmlElement ReplayFastForward { get; set; }
        [XmlElement("ReplayFastBackward")]
        public StringXmlElement ReplayFastBackward { get; set; }
        [XmlElement("ReplayRealtime")]
        public StringXmlElement ReplayRealtime { get; set; }

        /// <summary>
        /// These entries parallel the trade ones above with a StockOption prefix, and each is a
        /// separate XML element with its own key assignment.
        /// </summary>
        [XmlElement("StockOptionTradeMainWindowVisible")]
        public StringXmlElement StockOptionTradeMainWindowVisible { get; set; }
        [XmlElement("StockOptionAccountAndPassword")]
        public StringXmlElement StockOptionAccountAndPassword { get; set; }
        [XmlElement("StockOptionMaiginMonitoring")]
        public StringXmlElement StockOptionMaiginMonitoring { get; set; }
        [XmlElement("StockOptionBankTransfer")]
        public StringXmlElement StockOptionBankTransfer { get; set; }
        [XmlElement("StockOptionCloseTradeMainWindow")]
        public StringXmlElement StockOptionCloseTradeMainWindow { get; set; }

        /// <summary>
        /// This is the last entry; the serializer writes the elements in declaration order, so new
        /// properties placed after it appear last in saved files.
        /// </summary>
        [XmlElement("SelectAll")]
        public StringXmlElement SelectAll { get; set; }
    }

    /// <summary>
    /// Checked state is kept as text, not bool, so whatever reads it has to parse it and decide how
    /// an empty value is treated.
    /// </summary>
    public class ConfilictChecked
    {
        /// <summary>
        /// XML attribute names are case-sensitive, so only a lowercase ischecked attribute fills
        /// this value; any other casing leaves it empty.
        /// </summary>
        [XmlAttribute("ischecked")]
        public string IsChecked { get; set; } = string.Empty;
    }

    /// <summary>
    /// The seven categories each hold their own enable flag, and each starts as a separate
    /// KeyTypeItem instance, so changing one category leaves the others alone.
    /// </summary>
    public class KeyTypeEnableConfig
    {
        [XmlElement("Common")]
        public KeyTypeItem Common { get; set; } = new KeyTypeItem();

        [XmlElement("Quote")]
        public KeyTypeItem Quote { get; set; } = new KeyTypeItem();

        [XmlElement("Trade")]
        public KeyTypeItem Trade { get; set; } = new KeyTypeItem();

        [XmlElement("DrawLine")]
        public KeyTypeItem DrawLine { get; set; } = new KeyTypeItem();

        [XmlElement("Chart")]
        public KeyTypeItem Chart { get; set; } = new KeyTypeItem();

        /// <summary>
        /// This category is stored alongside the others and has the same enabled default when its
        /// element is missing from the file.
        /// </summary>
        [XmlElement("UnGlobalKey")]
        public KeyTypeItem UnGlobalKey { get; set; } = new KeyTypeItem();

        [XmlElement("Replay")]
        public KeyTypeItem Replay { get; set; } = new KeyTypeItem();
    }

    /// <summary>
    /// Stored as text and defaults to bool.TrueString, so a key type is enabled unless the file
    /// says otherwise.
    /// </summary>
    public class KeyTypeItem
    {
        /// <summary>
        /// bool.TrueString is "True", so a default or unchanged item is written back to the file as
        /// enable="True".
        /// </summary>
        [XmlAttribute("enable")]
        public string Enable { get; set; } = bool.TrueString;
    }

    /// <summary>
    /// Each flag is true when that guidance item should be shown; left null when the element is
    /// missing from the file.
    /// </summary>
    public class Guidance
    {
        /// <summary>
        /// true为显示
        /// </summary>
        [XmlElement("icon")]
        public BoolXmlElement Icon { get; set; }

        /// <summary>
        /// true为显示
        /// </summary>
        [XmlElement("menuitem")]
        public BoolXmlElement MenuItem { get; set; }

        /// <summary>
        /// true为显示
        /// </summary>
        [XmlElement("hotkeyitem")]
        public BoolXmlElement HotkeyItem { get; set; }
    }
}
