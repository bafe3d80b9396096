/*
 * XML model whose four elements wrap typed values. Defaults are 0 and 1 for the two self-stock
 * selection indices, 2 for FutureChainRatio, and a new StringXmlElement with nothing assigned for
 * CheckLowSecurityUserTime.
 */
using System.Xml.Serialization;

namespace Flight.Base
{
    [XmlRoot("PrivotecFunctionManager")]
    public class PrivotecFunctionManagerModel
    {
        [XmlElement("selfstock_top_selectindex")]
        public IntXmlElement SelfStockTopSelectIndex { get; set; } = new IntXmlElement { Value = 0 };

        [XmlElement("selfstock_bottom_selectindex")]
        public IntXmlElement SelfStockBottomSelectIndex { get; set; } = new IntXmlElement { Value = 1 };

        [XmlElement("FutureChainRatio")]
        public DoubleXmlElement FutureChainRatio { get; set; } = new DoubleXmlElement { Value = 2 };

        [XmlElement("CheckLowSecurityUserTime")]
        public StringXmlElement CheckLowSecurityUserTime { get; set; } = new StringXmlElement();
    }
}
