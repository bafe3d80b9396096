/*
 * Maps the basic_set section of the settings XML for XmlSerializer. The constructor creates all
 * eight subsections, so a file missing one still leaves it non-null. The StringXmlElement leaves
 * stay null unless their element is read; scroll.one_screem is the only leaf preset, to Value
 * "true".
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// basic_set 元素对应的.NET类
    /// </summary>
    public class basic_set
    {

        /// <summary>
        /// XmlSerializer runs this constructor first and then overwrites only the sections it finds
        /// in the XML.
        /// </summary>
        public basic_set()
        {
            log_out = new log_out();
            scroll = new scroll();
            boss = new boss();
            Keyboard = new keyboard();
            handicap = new handicap();
            danmaku = new danmaku();
            trade_safe = new trade_safe();
            Display = new Display();
        }

        [XmlElement("log_out")]
        public log_out log_out { get; set; }

        [XmlElement("scroll")]
        public scroll scroll { get; set; }

        [XmlElement("boss")]
        public boss boss { get; set; }

        /// <summary>
        /// The element is Keyboard with a capital K while the type is keyboard; XML names are
        /// case-sensitive, so &lt;keyboard&gt; would not bind, and Display likewise needs its
        /// capital D.
        /// </summary>
        [XmlElement("Keyboard")]
        public keyboard Keyboard { get; set; }

        [XmlElement("handicap")]
        public handicap handicap { get; set; }

        [XmlElement("danmaku")] 
        public danmaku danmaku { get; set; }

        [XmlElement("trade_safe")]
        public trade_safe trade_safe { get; set; }

        [XmlElement("Display")]
        public Display Display { get; set; }
    }

    #region basic_set

    /// <summary>
    /// log_out元素对应的.NET类
    /// </summary>
    public class log_out
    {
        /// <summary>
        /// No defaults here: power_start and min_hide are null until read.
        /// </summary>
        [XmlElement("power_start")]
        public StringXmlElement power_start { get; set; }

        [XmlElement("min_hide")]
        public StringXmlElement min_hide { get; set; }
    }

    /// <summary>
    /// scroll元素对应的.NET类
    /// </summary>
    public class scroll
    {
        [XmlElement("three_row")]
        public StringXmlElement three_row { get; set; }

        [XmlElement("scroll_wheel")]
        public StringXmlElement scroll_wheel { get; set; }

        /// <summary>
        /// Value "true" applies to new instances and to files without &lt;one_screem&gt;; three_row
        /// and scroll_wheel stay null.
        /// </summary>
        [XmlElement("one_screem")]
        public StringXmlElement one_screem { get; set; } = new StringXmlElement() { Value = "true" };
    }

    /// <summary>
    /// keyboard元素对应的.NET类
    /// </summary>
    public class keyboard
    {

        /// <summary>
        /// 启用快捷键纠错
        /// </summary>
        [XmlElement("JiuCuo")]
        public StringXmlElement JiuCuo { get; set; }

        [XmlElement("Detail")]
        public StringXmlElement Detail { get; set; }

        [XmlElement("Money")]
        public StringXmlElement Money { get; set; }
    }

    /// <summary>
    /// handicap元素对应的.NET类
    /// </summary>
    public class handicap
    {
        /// <summary>
        /// 分时、K线的右侧按钮区域显示
        /// </summary>
        [XmlElement("right_layout_width")]
        public StringXmlElement right_layout_width { get; set; }

        /// <summary>
        /// 分时、K线的右侧按钮区域显示全局配置
        /// </summary>
        [XmlElement("right_layout_width_global")]
        public StringXmlElement right_layout_width_global { get; set; }

        [XmlElement("light_chart_group_global")]
        public StringXmlElement light_chart_group_global { get; set; }
    }

    /// <summary>
    /// danmaku元素对应的.NET类
    /// </summary>
    public class danmaku
    {
        /// <summary>
        /// 弹幕文字颜色
        /// </summary>
        [XmlElement("text_color")]
        public StringXmlElement text_color { get; set; }

        /// <summary>
        /// 是否显示弹幕
        /// </summary>
        [XmlElement("is_open")]
        public StringXmlElement is_open { get; set; }
    }

    /// <summary>
    /// trade_safe元素对应的.NET类
    /// </summary>
    public class trade_safe
    {
        /// <summary>
        /// 锁定交易界面
        /// </summary>
        [XmlElement("lock_trade")]
        public StringXmlElement lock_trade { get; set; }

        /// <summary>
        /// 锁定交易界面的时间
        /// </summary>
        [XmlElement("lock_trade_time")]
        public StringXmlElement lock_trade_time { get; set; }
    }

    /// <summary>
    /// Display元素对应的.NET类
    /// </summary>
    public class Display
    {
        /// <summary>
        /// 动画的启用状态设置
        /// </summary>
        [XmlElement("animation")]
        public StringXmlElement animation { get; set; }
    }

    #endregion
}
