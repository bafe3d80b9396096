/*
 * Maps a boss XML element whose two children, atl_z_hide and atl_z_enable, each bind to a
 * StringXmlElement.
 */
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// boss元素对应的.NET类
    /// </summary>
    public class boss
    {
        [XmlElement("atl_z_hide")]
        public StringXmlElement atl_z_hide { get; set; }

        [XmlElement("atl_z_enable")]
        public StringXmlElement atl_z_enable { get; set; }
    }
}
