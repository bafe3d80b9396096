/*
 * Maps sections of a settings XML document onto classes for XmlSerializer. function_set,
 * quotation_set and the other container classes have one property per child element, and most
 * leaves are StringXmlElement values. function_set and quotation_set create their child sections
 * in their constructors, so a section missing from the XML stays an empty object rather than null.
 * Leaf properties stay null unless their element is present or an initializer sets them.
 * layout_set is the exception to attribute mapping: it implements IXmlSerializable and stores each
 * entry as an element named after the entry's Key. Its ReadXml and WriteXml mirror each other, and
 * LayoutBtnStateDict, TryGetValue and SetValue all work on the same list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// function_set 元素对应的.NET类
    /// </summary>
    public class function_set
    {
        /// <summary>
        /// XmlSerializer calls this parameterless constructor before reading, then replaces only
        /// the properties whose elements it finds, so a file without &lt;guidance&gt; still yields
        /// a non-null guidance whose leaves are all null.
        /// </summary>
        public function_set()
        {
            myfavourte = new myfavourte();
            information = new information();
            jiepan = new jiepan();
            float_window = new float_window();
            other_settle = new other_settle();
            axis_type = new axis_type();
            operations = new operations();
            ExpressNews = new ExpressNews();
            level2RedPoint = new level2RedPoint();
            wheelShortCut = new wheelShortCut();
            draw_stop_line = new draw_stop_line();
            futuresnews = new futuresnews();
            draw_warn_line = new draw_warn_line();
            draw_condition_line = new draw_condition_line();
            LimitAnalysis = new LimitAnalysis();
            guidance = new guidance();
            indicator = new indicator();
            quotereplay = new quotereplay();
        }

        [XmlElement("myfavourte")]
        public myfavourte myfavourte { get; set; }
        [XmlElement("information")]
        public information information { get; set; }
        [XmlElement("jiepan")]
        public jiepan jiepan { get; set; }
        [XmlElement("float_window")]
        public float_window float_window { get; set; }
        [XmlElement("other_settle")]
        public other_settle other_settle { get; set; }
        [XmlElement("axis_type")]
        public axis_type axis_type { get; set; }
        [XmlElement("operations")]
        public operations operations { get; set; }
        /// <summary>
        /// Sections bind by exact element name, and XML names are case-sensitive, so
        /// &lt;expressnews&gt; or &lt;limitanalysis&gt; would not fill ExpressNews or
        /// LimitAnalysis.
        /// </summary>
        [XmlElement("ExpressNews")]
        public ExpressNews ExpressNews { get; set; }
        [XmlElement("level2RedPoint")]
        public level2RedPoint level2RedPoint { get; set; }
        [XmlElement("wheelShortCut")]
        public wheelShortCut wheelShortCut { get; set; }
        [XmlElement("draw_stop_line")]
        public draw_stop_line draw_stop_line { get; set; }
        [XmlElement("futuresnews")]
        public futuresnews futuresnews { get; set; }
        [XmlElement("draw_warn_line")]
        public draw_warn_line draw_warn_line { get; set; }
        [XmlElement("draw_condition_line")]
        public draw_condition_line draw_condition_line { get; set; }
        [XmlElement("LimitAnalysis")]
        public LimitAnalysis LimitAnalysis { get; set; }
        [XmlElement("guidance")]
        public guidance guidance { get; set; }
        [XmlElement("indicator")]
        public indicator indicator { get; set; }
        [XmlElement("quotereplay")]
        public quotereplay quotereplay { get; set; }
    }

    #region function_set

    /// <summary>
    /// myfavourte元素对应的.NET类
    /// </summary>
    public class myfavourte
    {
        [XmlElement("down")]
        public StringXmlElement down { get; set; }
        [XmlElement("AskShinkPanel_HideKey")]
        public StringXmlElement AskShinkPanel_HideKey { get; set; }
        [XmlElement("BidShinkPanel_HideKey")]
        public StringXmlElement BidShinkPanel_HideKey { get; set; }
        /// <summary>
        /// up is the only leaf in this section with a default: a new myfavourte reports Value
        /// "true", and deserialization replaces that only when an &lt;up&gt; element is present,
        /// while the other three leaves stay null until read.
        /// </summary>
        [XmlElement("up")]
        public StringXmlElement up { get; set; } = new StringXmlElement() { Value = "true" };
    }
    /// <summary>
    /// information元素对应的.NET类
    /// <para>资讯</para>
    /// </summary>
    public class information
    {
        /// <summary>
        /// None of these leaves has an initializer, so each is null until its element appears and
        /// callers must check before reading Value.
        /// </summary>
        [XmlElement("show_action")]
        public StringXmlElement show_action { get; set; }
        [XmlElement("show_kcb_action")]
        public StringXmlElement show_kcb_action { get; set; }
        [XmlElement("handicap_collapse")]
        public StringXmlElement handicap_collapse { get; set; }
        [XmlElement("show_informine_trend")]
        public StringXmlElement show_informine_trend { get; set; }
        [XmlElement("show_trend_bigtrade_push")]
        public StringXmlElement show_trend_bigtrade_push { get; set; }
        [XmlElement("show_informine_candle")]
        public StringXmlElement show_informine_candle { get; set; }
        [XmlElement("limit_analysis")]
        public StringXmlElement limit_analysis { get; set; }
        [XmlElement("limitlow_analysis")]
        public StringXmlElement limitlow_analysis { get; set; }
        [XmlElement("important_event")]
        public StringXmlElement important_event { get; set; }
        [XmlElement("show_gap")]
        public StringXmlElement show_gap { get; set; }
        [XmlElement("simple_F10")]
        public StringXmlElement simple_F10 { get; set; }
    }
    /// <summary>
    /// jiepan元素对应的.NET类
    /// <para>解盘</para>
    /// </summary>
    public class jiepan
    {
        [XmlElement("show_seven_day")]
        public StringXmlElement show_seven_day { get; set; }
    }
    /// <summary>
    /// float_window元素对应的.NET类
    /// <para>悬浮窗支持拖拽</para>
    /// </summary>
    public class float_window
    {
        [XmlElement("allow_drop")]
        public StringXmlElement allow_drop { get; set; }
    }
    /// <summary>
    /// other_settle元素对应的.NET类
    /// </summary>
    public class other_settle
    {
        [XmlElement("exchange_local_time")]
        public StringXmlElement exchange_local_time { get; set; }
    }
    /// <summary>
    /// axis_type元素对应的.NET类
    /// </summary>
    public class axis_type
    {
        [XmlElement("limit_up_type")]
        public StringXmlElement limit_up_type { get; set; }
        [XmlElement("change_axis_type")]
        public StringXmlElement change_axis_type { get; set; }
    }
    /// <summary>
    /// operations元素对应的.NET类
    /// </summary>
    public class operations
    {
        [XmlElement("security_add_enable_to_query")]
        public StringXmlElement security_add_enable_to_query { get; set; }
    }

    /// <summary>
    /// ExpressNews元素对应的.NET类
    /// <para>只显示紧急快讯</para>
    /// </summary>
    public class ExpressNews
    {
        [XmlElement("onlyEmergency")]
        public StringXmlElement onlyEmergency { get; set; }
    }
    /// <summary>
    /// level2RedPoint元素对应的.NET类
    /// </summary>
    public class level2RedPoint
    {
        [XmlElement("UsingFirstTime")]
        public StringXmlElement UsingFirstTime { get; set; }
    }
    /// <summary>
    /// wheelShortCut元素对应的.NET类
    /// </summary>
    public class wheelShortCut
    {
        [XmlElement("showWheelDiyWindow")]
        public StringXmlElement showWheelDiyWindow { get; set; }
    }
    /// <summary>
    /// draw_stop_line元素对应的.NET类
    /// <para>交易设置-画线-止损线</para>
    /// </summary>
    public class draw_stop_line
    {
        [XmlElement("lock")]
        public StringXmlElement @lock { get; set; }
    }
    /// <summary>
    /// futuresnews元素对应的.NET类
    /// <para>期货热点-AI事件</para>
    /// </summary>
    public class futuresnews
    {
        [XmlElement("AiEventCloseTip")]
        public StringXmlElement AiEventCloseTip { get; set; }
        [XmlElement("OpenAiEvent")]
        public StringXmlElement OpenAiEvent { get; set; }
        [XmlElement("OpenFutureEvent")]
        public StringXmlElement OpenFutureEvent { get; set; }
        [XmlElement("OpenStockOptionEvent")]
        public StringXmlElement OpenStockOptionEvent { get; set; }
        [XmlElement("OpenStockEvent")]
        public StringXmlElement OpenStockEvent { get; set; }
    }
    /// <summary>
    /// draw_warn_line元素对应的.NET类
    /// <para>交易设置-画线-预警线</para>
    /// </summary>
    public class draw_warn_line
    {
        [XmlElement("lock")]
        public StringXmlElement @lock { get; set; }
    }
    /// <summary>
    /// draw_condition_line元素对应的.NET类
    /// <para>交易设置-画线-条件单</para>
    /// </summary>
    public class draw_condition_line
    {
        [XmlElement("lock")]
        public StringXmlElement @lock { get; set; }
    }
    /// <summary>
    /// LimitAnalysis元素对应的.NET类
    /// <para>涨停分析</para>
    /// </summary>
    public class LimitAnalysis
    {
        /// <summary>
        /// Same element names as the two hide keys in myfavourte, but bound to a separate object,
        /// so the two sections keep independent values.
        /// </summary>
        [XmlElement("AskShinkPanel_HideKey")]
        public StringXmlElement AskShinkPanel_HideKey { get; set; }
        [XmlElement("BidShinkPanel_HideKey")]
        public StringXmlElement BidShinkPanel_HideKey { get; set; }
    }
    /// <summary>
    /// guidance元素对应的.NET类
    /// <para>新手指引</para>
    /// </summary>
    public class guidance
    {
        /// <summary>
        /// Ten leaves with no defaults; a missing element leaves the property null rather than
        /// holding an empty value.
        /// </summary>
        [XmlElement("CMESecondTabGuidePop")]
        public StringXmlElement CMESecondTabGuidePop { get; set; }
        [XmlElement("CMEHeaderFirstFreeTip")]
        public StringXmlElement CMEHeaderFirstFreeTip { get; set; }
        [XmlElement("CMEHeaderUCTFFirstOverdueTip")]
        public StringXmlElement CMEHeaderUCTFFirstOverdueTip { get; set; }
        [XmlElement("CMEHeaderUNXFFirstOverdueTip")]
        public StringXmlElement CMEHeaderUNXFFirstOverdueTip { get; set; }
        [XmlElement("CMEHeaderUCXFFirstOverdueTip")]
        public StringXmlElement CMEHeaderUCXFFirstOverdueTip { get; set; }
        [XmlElement("CMEHeaderUMEFFirstOverdueTip")]
        public StringXmlElement CMEHeaderUMEFFirstOverdueTip { get; set; }
        [XmlElement("CMEHeaderUCTF7DaysLeftTip")]
        public StringXmlElement CMEHeaderUCTF7DaysLeftTip { get; set; }
        [XmlElement("CMEHeaderUNXF7DaysLeftTip")]
        public StringXmlElement CMEHeaderUNXF7DaysLeftTip { get; set; }
        [XmlElement("CMEHeaderUCXF7DaysLeftTip")]
        public StringXmlElement CMEHeaderUCXF7DaysLeftTip { get; set; }
        [XmlElement("CMEHeaderUMEF7DaysLeftTip")]
        public StringXmlElement CMEHeaderUMEF7DaysLeftTip { get; set; }
    }
    /// <summary>
    /// indicator元素对应的.NET类
    /// <para>指标</para>
    /// </summary>
    public class indicator
    {
        [XmlElement("UploadSelfIndicatorTip")]
        public StringXmlElement UploadSelfIndicatorTip { get; set; }
        [XmlElement("SelfIndicatorChangeNameTip")]
        public StringXmlElement SelfIndicatorChangeNameTip { get; set; }
    }
    /// <summary>
    /// quotereplay元素对应的.NET类
    /// <para>历史行情</para>
    /// </summary>
    public class quotereplay
    {
        [XmlElement("NewIcon")]
        public StringXmlElement NewIcon { get; set; }
    }

    #endregion


    /// <summary>
    /// layout_set 元素对应的.NET类
    /// </summary>
    public class layout_set : IXmlSerializable
    {
        #region 模型

        /// <summary>
        /// Backing list for all entries; its order is kept by WriteXml and ReadXml, and it can hold
        /// several entries with the same Key, because ReadXml adds every one it finds.
        /// </summary>
        public List<layout_btn_state> layout_btn_state { get; set; }

        /// <summary>
        /// Rebuilt from the list on every get, so adding to or removing from the returned
        /// dictionary does not change layout_btn_state, although the entry objects are shared.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, layout_btn_state> LayoutBtnStateDict
        {
            get
            {
                var dict = new Dictionary<string, layout_btn_state>();
                if (layout_btn_state != null)
                {
                    foreach (var item in layout_btn_state)
                    {
                        // Entries with null or empty keys are skipped, and for a repeated key the
                        // first entry in list order wins: with [A(1), A(2)] the dictionary maps A
                        // to A(1).
                        if (!string.IsNullOrEmpty(item.Key)
                            && !dict.ContainsKey(item.Key))
                        {
                            dict[item.Key] = item;
                        }
                    }
                }
                // An empty dictionary, not null, comes back when the list is null or has no usable
                // keys.
                return dict;
            }
        }

        public layout_set()
        {
            layout_btn_state = new List<layout_btn_state>();
        }

        /// <summary>
        /// Linear scan that returns the first entry whose Key equals key, which agrees with the
        /// first-wins rule of LayoutBtnStateDict; on a miss config is null and the result is false.
        /// </summary>
        public bool TryGetValue(string key, out layout_btn_state config)
        {
            config = null;
            if (layout_btn_state != null)
            {
                foreach (var item in layout_btn_state)
                {
                    if (item.Key == key)
                    {
                        config = item;
                        return true;
                    }
                }
            }
            return false;
        }

        public void SetValue(string key, layout_btn_state config)
        {
            if (layout_btn_state == null)
            {
                layout_btn_state = new List<layout_btn_state>();
            }
            // Every existing entry with this key is removed first, so exactly one remains
            // afterwards, and the new entry goes to the end: with [A, B, C], SetValue("A", x)
            // leaves [B, C, x].
            layout_btn_state.RemoveAll(item => item.Key == key);
            // The passed object is changed in place, and any Key it already carried is
            // overwritten.
            config.Key = key;
            layout_btn_state.Add(config);
        }

        #endregion

        #region 序列化

        public System.Xml.Schema.XmlSchema GetSchema() { return null; }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // The list is replaced rather than appended to, so calling ReadXml on an instance that
            // is already in use drops its earlier entries.
            layout_btn_state = new List<layout_btn_state>();
            // XNode.ReadFrom consumes the whole element the reader is on, subtree included, and
            // leaves the reader after it, as IXmlSerializable.ReadXml must; if the node is not an
            // element, the cast gives null and the list stays empty.
            var root = System.Xml.Linq.XNode.ReadFrom(reader) as System.Xml.Linq.XElement;
            if (root == null) return;

            // Only direct children named layout_btn_state count as containers; other children of
            // the root are ignored, and entries from several containers are merged into one list.
            var containers = root.Elements("layout_btn_state");
            foreach (var container in containers)
            {
                // 跳过误包装：容器下的子元素如果被当作 Key（即子元素本身包含已知字段名），说明是误包装
                // 已知字段名：trend_index, candle_index, collapsed_button
                var hasKnownFieldAsChild = container.Elements().Any(e =>
                    FieldNames.Contains(e.Name.LocalName));
                // One field-named child is enough to drop the whole container, including any key
                // elements beside it. It also means an entry whose Key equals a name in FieldNames
                // cannot be read back.
                if (hasKnownFieldAsChild) continue;

                // 正确格式：容器下的子元素是 Key
                foreach (var child in container.Elements())
                {
                    // Each child's element name becomes Key: <layout_btn_state><Main><trend_index
                    // value="2"/></Main></layout_btn_state> yields Key Main with trend_index "2"
                    // and empty candle_index and collapsed_button.
                    var config = new layout_btn_state
                    {
                        Key = child.Name.LocalName,
                        trend_index = ReadField(child, "trend_index"),
                        candle_index = ReadField(child, "candle_index"),
                        collapsed_button = ReadField(child, "collapsed_button")
                    };
                    layout_btn_state.Add(config);
                }
            }
        }

        /// <summary>
        /// These names must match the ones WriteXml passes to WriteField, or written entries would
        /// no longer be recognised on the way back.
        /// </summary>
        private static readonly string[] FieldNames = { "trend_index", "candle_index", "collapsed_button" };

        private static StringXmlElement ReadField(System.Xml.Linq.XElement parent, string name)
        {
            var field = parent.Element(name);
            // Only the value attribute is read and element text is ignored; a missing element or
            // attribute gives "" rather than null, so Value is never null after ReadXml.
            var value = field?.Attribute("value")?.Value ?? "";
            return new StringXmlElement { Value = value };
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // The serializer has already opened this object's own element, so this writes one
            // layout_btn_state container inside it, the shape that ReadXml accepts.
            writer.WriteStartElement("layout_btn_state");
            if (layout_btn_state != null)
            {
                foreach (var config in layout_btn_state)
                {
                    // Entries with a null or empty Key are left out and do not survive a write and
                    // read; duplicate keys are all written and come back as separate entries.
                    if (!string.IsNullOrEmpty(config.Key))
                    {
                        // Key becomes an element name, so it has to be a valid XML name, and it
                        // must not equal a FieldNames entry, or ReadXml skips the whole container.
                        writer.WriteStartElement(config.Key);
                        WriteField(writer, "trend_index", config.trend_index);
                        WriteField(writer, "candle_index", config.candle_index);
                        WriteField(writer, "collapsed_button", config.collapsed_button);
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }

        private static void WriteField(System.Xml.XmlWriter writer, string name, StringXmlElement field)
        {
            writer.WriteStartElement(name);
            // A null field or null Value is written as value="", which ReadField turns back into
            // an empty string, not null.
            writer.WriteAttributeString("value", field?.Value ?? "");
            writer.WriteEndElement();
        }

        #endregion
    }

    /// <summary>
    /// layout_btn_state 子配置类型
    /// </summary>
    public class layout_btn_state
    {
        /// <summary>
        /// All three fields start as empty-string elements, so an entry built with new has no null
        /// fields.
        /// </summary>
        public layout_btn_state()
        {
            trend_index = new StringXmlElement() { Value = "" };
            candle_index = new StringXmlElement() { Value = "" };
            collapsed_button = new StringXmlElement() { Value = "" };
        }

        /// <summary>
        /// Key has no element of its own; in XML it exists only as the name of the entry element
        /// that layout_set writes and reads.
        /// </summary>
        [XmlIgnore]
        public string Key { get; set; }

        /// <summary>
        /// 分时副图区域设置
        /// </summary>
        [XmlElement("trend_index")]
        public StringXmlElement trend_index { get; set; }

        /// <summary>
        /// K线副图区域设置
        /// </summary>
        [XmlElement("candle_index")]
        public StringXmlElement candle_index { get; set; }

        /// <summary>
        /// 按钮是否折叠
        /// </summary>
        [XmlElement("collapsed_button")]
        public StringXmlElement collapsed_button { get; set; }
    }

    /// <summary>
    /// periods 元素对应的.NET类
    /// </summary>
    public class periods
    {
        /// <summary>
        /// k线总周期
        /// </summary>
        [XmlElement("all_period")]
        public StringXmlElement all_period { get; set; }

        /// <summary>
        /// k线导航栏周期
        /// </summary>
        [XmlElement("show_period")]
        public StringXmlElement show_period { get; set; }
    }

    /// <summary>
    /// blocks元素对应的.NET类
    /// </summary>
    public class blocks
    {
        /// <summary>
        /// 自选配置
        /// </summary>
        [XmlElement("watches")]
        public StringXmlElement watches { get; set; }
    }

    /// <summary>
    /// lock_candle_zoom 元素对应的.NET类
    /// </summary>
    public class lock_candle_zoom
    {
        /// <summary>
        /// K线的伸缩锁定配置
        /// </summary>
        [XmlElement("config_index")]
        public StringXmlElement config_index { get; set; }

        /// <summary>
        /// K线小窗口的伸缩锁定配置
        /// </summary>
        [XmlElement("config_index_small")]
        public StringXmlElement config_index_small { get; set; }
    }

    /// <summary>
    /// quotation_set 元素对应的.NET类
    /// </summary>
    public class quotation_set
    {

        /// <summary>
        /// As in function_set, these sections are created up front so they stay non-null when
        /// absent from the XML.
        /// </summary>
        public quotation_set()
        {
            future = new future();
            flag = new flag();
            general = new general();
        }

        /// <summary>
        /// 期货行情
        /// </summary>
        [XmlElement("future")]
        public future future { get; set; }

        /// <summary>
        /// 旗标
        /// </summary>
        [XmlElement("flag")]
        public flag flag { get; set; }

        /// <summary>
        /// 通用
        /// </summary>
        [XmlElement("general")]
        public general general { get; set; }
    }


    #region quotation_set then

    /// <summary>
    /// future元素对应的.NET类
    /// </summary>
    public class future
    {
        /// <summary>
        /// 持仓标的自动添加自选
        /// </summary>
        [XmlElement("position_security_auto_favorite")]
        public StringXmlElement position_security_auto_favorite { get; set; }
    }



    /// <summary>
    /// general元素对应的.NET类
    /// </summary>
    public class general
    {
        /// <summary>
        /// 显示图表弹窗
        /// </summary>
        [XmlElement("show_chart_popup")]
        public StringXmlElement show_chart_popup { get; set; }
    }

    #endregion



    /// <summary>
    /// Arbitrage 元素对应的.NET类
    /// </summary>
    public class Arbitrage
    {
        /// <summary>
        /// Arbitrage has no constructor, so all three leaves stay null until read.
        /// </summary>
        [XmlElement("UDFM")]
        public StringXmlElement UDFM { get; set; }
        [XmlElement("UZFM")]
        public StringXmlElement UZFM { get; set; }
        [XmlElement("UGAM")]
        public StringXmlElement UGAM { get; set; }
    }

}
