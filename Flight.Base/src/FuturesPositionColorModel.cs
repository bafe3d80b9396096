/*
 * XML model for position colours. The root holds one PositionColRow with Col and Row attributes
 * and a list of PositionIndex elements. Each PositionIndex pairs an index with a brush key.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// The XML root is named privotec; changing it would stop existing files from loading.
    /// </summary>
    [XmlRoot("privotec")]
    public class FuturesPositionColorModel
    {
        [XmlElement("PositionColRow")]
        public PositionColRow PositionColRow { get; set; }
    }

    public class PositionColRow
    {
        [XmlAttribute("Col")]
        public int Col { get; set; }

        [XmlAttribute("Row")]
        public int Row { get; set; }

        [XmlElement("PositionIndex")]
        public List<PositionIndex> PositionIndexes { get; set; } = new List<PositionIndex>();
    }
    public class PositionIndex
    {
        [XmlAttribute("Index")]
        public int Index { get; set; }

        /// <summary>
        /// Defaults to empty instead of null, so a missing BrushKey attribute still yields a
        /// string.
        /// </summary>
        [XmlAttribute("BrushKey")]
        public string BrushKey { get; set; } = string.Empty;
    }
}
