/*
 * Maps an XML document rooted at Config for XmlSerializer. It holds one GlobalSetting with a
 * UserSelectedValue attribute, and a CurrentSetting with Security entries whose Code, Value and
 * Index attributes are all strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// 定义资金配置类
    /// </summary>
    [XmlRoot("Config")]
    public class BigTransactionConfig
    {
        /// <summary>
        /// A new instance starts with Value "5". Whether that default survives loading depends on
        /// whether the XML carries this element.
        /// </summary>
        [XmlElement("GlobalSetting")]
        public GlobalSetting GlobalSetting { get; set; } = new()
        {
            UserSelectedValue = new()
            {
                Value = "5",
            }
        };

        [XmlElement("CurrentSetting")]
        public CurrentSetting CurrentSetting { get; set; } = new()
        {
            SecurityNodeList = new()
        };
    }

    /// <summary>
    /// 全局设置
    /// </summary>
    public class GlobalSetting
    {
        [XmlElement("UserSelectedValue")]
        public UserSelectedValue UserSelectedValue { get; set; }
    }

    /// <summary>
    /// 用户选中值
    /// </summary>
    public class UserSelectedValue
    {
        [XmlAttribute("Value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// 方案
    /// </summary>
    public class CurrentSetting
    {
        /// <summary>
        /// With XmlElement on a list, each item is written as its own Security element directly
        /// under CurrentSetting, with no wrapping list element.
        /// </summary>
        [XmlElement("Security")]
        public List<SecurityNode> SecurityNodeList { get; set; }
    }

    /// <summary>
    /// 证券设置
    /// </summary>
    public class SecurityNode
    {
        [XmlAttribute("Code")]
        public string Code { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }

        [XmlAttribute("Index")]
        public string Index { get; set; }
    }
}
