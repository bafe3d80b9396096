/*
 * Plain property bags with no behavior: WebResult<T> pairs a data list with code and msg strings,
 * and CompanyInfo holds one company's descriptive fields, all as strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Jalsavan.Sdk
{
    public class WebResult<T>
    {
        public List<T> data { get; set; }
        /// <summary>
        /// code is a string here, so a caller checks it by text comparison rather than as a number.
        /// </summary>
        public string code { get; set; }
        public string msg { get; set; }
    }
    /// <summary>
    /// 一个期货公司对应的信息
    /// </summary>
    public class CompanyInfo
    {
        public string CompanyName { get; set; }
        public string Qsid { get; set; }
        public string Number { get; set; }
        public string Logo { get; set; }
        public string CustomerPhone { get; set; }
        public string AndroidChannel { get; set; }
        public string IosChannel { get; set; }
        public string Province { get; set; }
        public string CompanyPinyin { get; set; }
        public string FirstLetter { get; set; }
        public string label { get; set; }
        public string Description { get; set; }
    }
}
