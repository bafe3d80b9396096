/*
 * Root of the personal configuration XML, whose element is named "personal". The constructor
 * creates all ten section objects, so a new model has no null sections. Because XmlSerializer
 * calls that constructor before filling properties, any section absent from a loaded file keeps
 * its default object.
 */
using System.Xml.Serialization;

namespace Flight.Base
{
    // 注意: 生成的代码可能至少需要 .NET Framework 4.5 或 .NET Core/Standard 2.0。
    [XmlRoot("personal")]
    public class PersonalConfigModel
    {
        /// <summary>
        /// version is not set here and stays null. XmlSerializer omits an attribute whose value is
        /// null.
        /// </summary>
        public PersonalConfigModel()
        {
            basic_set = new basic_set();
            function_set = new function_set();
            layout_set = new layout_set();
            periods = new periods();
            blocks = new blocks();
            lock_candle_zoom = new lock_candle_zoom();
            quotation_set = new quotation_set();
            Arbitrage = new Arbitrage();
            FloatSetting = new FloatSetting();
            security_watch_assist_layout = new security_watch_assist_layout();
        }

        /// <summary>
        /// 个人配置导入导出的时候宿主提高兼容性作为判断标志，
        /// 不计兼容性的宿主可以不关心此属性
        /// </summary>
        [XmlAttribute("version")]
        public string version { get; set; }

        /// <summary>
        /// Element names equal property and type names. Changing an XmlElement string changes the
        /// stored XML, and files already written with the old name would load that section as its
        /// default.
        /// </summary>
        [XmlElement("basic_set")]
        public basic_set basic_set { get; set; }

        [XmlElement("function_set")]
        public function_set function_set { get; set; }

        [XmlElement("layout_set")]
        public layout_set layout_set { get; set; }

        [XmlElement("periods")]
        public periods periods { get; set; }

        [XmlElement("blocks")]
        public blocks blocks { get; set; }

        [XmlElement("lock_candle_zoom")]
        public lock_candle_zoom lock_candle_zoom { get; set; }

        [XmlElement("quotation_set")]
        public quotation_set quotation_set { get; set; }

        [XmlElement("Arbitrage")]
        public Arbitrage Arbitrage { get; set; }

        [XmlElement("FloatSetting")]
        public FloatSetting FloatSetting { get; set; }

        [XmlElement("security_watch_assist_layout")]
        public security_watch_assist_layout security_watch_assist_layout { get; set; }
    }
}
