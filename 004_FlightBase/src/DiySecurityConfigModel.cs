using System.Collections.Generic;
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// XML root for the contract ranges. A new model starts with one main-contract range named
    /// 全部主力.
    /// </summary>
    [XmlRoot("DiySecurityConfig")]
    public class DiySecurityConfigModel
    {
        /// <summary>
        /// XmlSerializer adds deserialized items to a list that already exists, so loading a file
        /// may leave the default entry in the list alongside the loaded ones.
        /// </summary>
        [XmlElement("SecurityRange")]
        public List<SecurityRange> SecurityRanges { get; set; } = new List<SecurityRange>() { new SecurityRange { Name = "全部主力", Type = RangeType.MainContract.ToString() } };
    }

    /// <summary>
    /// Each property is stored as an XML attribute; Type holds the name of a RangeType value.
    /// </summary>
    public class SecurityRange
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("market")]
        public string Market { get; set; }
        [XmlAttribute("block")]
        public string Block { get; set; }

        [XmlAttribute("type")]
        public string Type { get; set; }
    }
}
