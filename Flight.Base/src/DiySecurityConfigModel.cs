/*
 * Model of the custom security ranges, saved both as XML and as JSON. XML goes through
 * SecurityRangeItems, which turns the list into an array on write and back into a new list on
 * read. JSON uses SecurityRanges directly. Each SecurityRange is stored as four XML attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Flight.Base
{
    [XmlRoot("DiySecurityConfig")]
    public class DiySecurityConfigModel
    {
        /// <summary>
        /// The list is written and read through SecurityRangeItems, so loading a file
        /// replaces the default entry with the loaded ones.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public List<SecurityRange> SecurityRanges { get; set; } = new List<SecurityRange>() { new SecurityRange { Name = "全部主力", Type = RangeType.MainContract.ToString() } };

        [XmlElement("SecurityRange")]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public SecurityRange[] SecurityRangeItems
        {
            // When SecurityRanges is null the getter yields null and no SecurityRange elements are
            // written.
            get { return SecurityRanges?.ToArray(); }
            // A missing array becomes an empty list instead of null, so SecurityRanges is always
            // set after this setter runs.
            set { SecurityRanges = new List<SecurityRange>(value ?? new SecurityRange[0]); }
        }
    }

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
