using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// 定义:表示 XML 数据绑定器中的整数元素
    /// </summary>
    public class IntXmlElement
    {
        /// <summary>
        /// The attribute name is lowercase "value", while the big-trade config classes use "Value".
        /// XML attribute names are case-sensitive, so the two forms do not read each other's files.
        /// </summary>
        [XmlAttribute("value")]
        public int Value { get; set; }
    }

    /// <summary>
    /// 定义:表示 XML 数据绑定器中的双精度类型元素
    /// </summary>
    public class DoubleXmlElement
    {
        [XmlAttribute("value")]
        public double Value { get; set; }
    }

    /// <summary>
    /// 定义:表示 XML 数据绑定器中的字符串元素
    /// </summary>
    public class StringXmlElement
    {
        /// <summary>
        /// Defaults to an empty string rather than null. XmlSerializer omits null attributes, so
        /// this keeps the attribute written even when nothing was set.
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; } = string.Empty;
    }

    /// <summary>
    /// 定义:表示 XML 数据绑定器中的布尔类型元素
    /// </summary>
    public class BoolXmlElement
    {
        [XmlAttribute("value")]
        public bool Value { get; set; }
    }
}
