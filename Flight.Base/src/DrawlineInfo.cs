using System.Xml;
using System.Xml.Serialization;

namespace Flight.Base
{

    /// <summary>
    /// Each DrawLineItem is a repeated &lt;DrawLine&gt; element directly under
    /// &lt;DrawLineData&gt;.
    /// </summary>
    [XmlRoot("DrawLineData")]
    public class DrawLineXmlConfig
    {
        [XmlElement("DrawLine")]
        public List<DrawLineItem> DrawLines { get; set; } = new List<DrawLineItem>();

    }

    /// <summary>
    /// All values are kept as strings exactly as they appear in the XML. Flags use "y"/"n", and
    /// colors are ARGB ints in text. Parsing is left to the consumer.
    /// </summary>
    public class DrawLineItem
    {
        /// <summary>
        /// 画线ID；第一次生成画线时分配，渲染是索引，此ID为全局愿以ID
        /// </summary>
        [XmlAttribute("ID")]
        public string ID { get; set; }

        /// <summary>
        /// 画线类型；一旦确定不可变更
        /// </summary>
        [XmlAttribute("LineType")]
        public string LineType { get; set; }

        /// <summary>
        /// 画线名称：一旦确定不可变更
        /// </summary>
        [XmlAttribute("LineName")]
        public string LineName { get; set; }

        /// <summary>
        /// 是否跨周期画线：y(跨周期)，n(非跨周期)
        /// </summary>
        [XmlAttribute("IsCrossPeriod")]
        public string IsCrossPeriod { get; set; }

        /// <summary>
        /// 跨周期画线画线基于的原始周期ID
        /// </summary>
        [XmlAttribute("SourcePeriodID")]
        public string SourcePeriodID { get; set; }

        /// <summary>
        /// 画线所在的当前周期ID
        /// </summary>
        [XmlAttribute("PeriodID")]
        public string PeriodID { get; set; }

        /// <summary>
        /// 线粗：1,2,4,6
        /// </summary>
        [XmlAttribute("Width")]
        public string Width { get; set; }

        /// <summary>
        /// 锁定：y(锁定)，n(未锁定)
        /// </summary>
        [XmlAttribute("IsLocked")]
        public string IsLocked { get; set; }

        /// <summary>
        /// 线颜色：ARGB de int
        /// </summary>
        [XmlAttribute("LineColor")]
        public string LineColor { get; set; }

        /// <summary>
        /// 线不透明度：0.3f
        /// </summary>
        [XmlAttribute("LineOpacity")]
        public string LineOpacity { get; set; }

        /// <summary>
        /// 画线样式：y（实线），n（虚线）
        /// </summary>
        [XmlAttribute("DWStyle")]
        public string DWStyle { get; set; }

        /// <summary>
        /// 画线背景显示：y（显示），n（隐藏）
        /// </summary>
        [XmlAttribute("BKShow")]
        public string BKShow { get; set; }

        /// <summary>
        /// 背景颜色：ARGB de int
        /// </summary>
        [XmlAttribute("BKColor")]
        public string BKColor { get; set; }

        /// <summary>
        /// 背景不透明度：0.3f
        /// </summary>
        [XmlAttribute("BKOpacity")]
        public string BKOpacity { get; set; }

        /// <summary>
        /// 是否显示: y(显示)，n(隐藏)
        /// </summary>
        [XmlAttribute("Show")]
        public string Show { get; set; }

        /// <summary>
        /// 是否延长线：y（延长），n（不延长）
        /// </summary>
        [XmlAttribute("ExtLine")]
        public string ExtLine { get; set; }

        /// <summary>
        /// 箭头类型：L（左），R（右），D（双向）
        /// </summary>
        [XmlAttribute("ArrowType")]
        public string ArrowType { get; set; }

        /// <summary>
        /// 是否显示标记（公告）：y（显示），n（隐藏）
        /// </summary>
        [XmlAttribute("MarkShow")]
        public string MarkShow { get; set; }

        /// <summary>
        /// 文字字体名称
        /// </summary>
        [XmlAttribute("WordName")]
        public string WordName { get; set; }

        /// <summary>
        /// 文字颜色：ARGB de int
        /// </summary>
        [XmlAttribute("WordClr")]
        public string WordClr { get; set; }

        /// <summary>
        /// 文字字号：9,12,14,16,18
        /// </summary>
        [XmlAttribute("WordSize")]
        public string WordSize { get; set; }

        /// <summary>
        /// 文字：内容
        /// </summary>
        [XmlAttribute("TextContent")]
        public string TextContent { get; set; }

        /// <summary>
        /// 粗体显示：y（粗体），n（常规）
        /// </summary>
        [XmlAttribute("IsBold")]
        public string IsBold { get; set; }

        /// <summary>
        /// 下划线显示：y（下划线），n（不显示）
        /// </summary>
        [XmlAttribute("IsUnderline")]
        public string IsUnderline { get; set; }

        /// <summary>
        /// 边框显示：y（边框），n（不显示）
        /// </summary>
        [XmlAttribute("BorderShow")]
        public string BorderShow { get; set; }

        /// <summary>
        /// 文字长度
        /// </summary>
        [XmlAttribute("TextMaxLength")]
        public string TextMaxLength { get; set; }

        /// <summary>
        /// 涂鸦路径
        /// </summary>
        [XmlAttribute("GraffitiPath")]
        public string GraffitiPath { get; set; }

        /// <summary>
        /// 当前涂鸦对象X单位宽
        /// </summary>
        [XmlAttribute("XUintW")]
        public string XUintW { get; set; }

        /// <summary>
        /// 当前涂鸦对象Y单位高
        /// </summary>
        [XmlAttribute("YUnitH")]
        public string YUnitH { get; set; }

        /// <summary>
        /// 翻转类型：H水平翻转；V为垂直翻转；A为两者都取消翻转.
        /// </summary>
        [XmlAttribute("IsFlip")]
        public string IsFlip { get; set; }

        /// <summary>
        /// 是否为百分比模式，y为百分比数值模式，否则为价格和时间模式
        /// </summary>
        [XmlAttribute("IsPercentMode")]
        public string IsPercentMode { get; set; }

        /// <summary>
        /// 基点
        /// </summary>
        [XmlElement("BasePoint")]
        public PointData BasePoint { get; set; }

        /// <summary>
        /// 关键点
        /// </summary>
        [XmlElement("KeyPoint")]
        public List<PointData> KeyPoints { get; set; } = new List<PointData>();

        /// <summary>
        /// Collects attributes with no mapped property. Unknown attributes are then written back on
        /// save instead of being lost.
        /// </summary>
        [XmlAnyAttribute]
        public List<XmlAttribute> ExtraAttributes { get; set; } = new List<XmlAttribute>();

        /// <summary>
        /// 自定义的配置
        /// </summary>
        [XmlElement("CustomConfig")]
        public List<CustomConfig> CustomConfigs { get; set; } = new List<CustomConfig>();
    }

    /// <summary>
    /// One anchor point of a drawing. It holds time and price, or percentage data when the line's
    /// IsPercentMode is "y". All values are strings.
    /// </summary>
    public class PointData
    {
        /// <summary>
        /// 时间用j长整型表示
        /// </summary>
        [XmlAttribute("XTime")]
        public string XTime { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        [XmlAttribute("OpenPrice")]
        public string OpenPrice { get; set; }

        /// <summary>
        /// 距离
        /// </summary>
        [XmlAttribute("Distance")]
        public string Distance { get; set; }

        /// <summary>
        /// 当前值所占类型
        /// </summary>
        [XmlAttribute("YDataType")]
        public string YDataType { get; set; }

        /// <summary>
        /// 当前值
        /// </summary>
        [XmlAttribute("YData")]
        public string YData { get; set; }

        /// <summary>
        /// 是否是基点 y是 其它值为否
        /// </summary>
        [XmlAttribute("IsBasePt")]
        public string IsBasePt { get; set; }

        /// <summary>
        /// Keeps unmapped point attributes so they survive a load/save round trip.
        /// </summary>
        [XmlAnyAttribute]
        public List<XmlAttribute> ExtraAttributes { get; set; } = new List<XmlAttribute>();
    }

    /// <summary>
    /// Entries appear as repeated &lt;CustomConfig&gt; elements. Index orders them, and all values
    /// are strings.
    /// </summary>
    public class CustomConfig
    {
        /// <summary>
        /// 自定义配置序号
        /// </summary>
        [XmlAttribute("Index")]
        public string Index { get; set; }

        /// <summary>
        /// 比例配置
        /// </summary>
        [XmlAttribute("Scale")]
        public string Scale { get; set; }

        /// <summary>
        /// 颜色配置
        /// </summary>
        [XmlAttribute("BKColor")]
        public string BKColor { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        [XmlAttribute("IsChecked")]
        public string IsChecked { get; set; }


        /// <summary>
        /// 不透明度
        /// </summary>
        [XmlAttribute("BKOpacity")]
        public string BKOpacity { get; set; }
    }
}
