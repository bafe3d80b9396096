/*
 * Defines the XML-serializable per-user notification record and its entry types. The XML
 * attributes fix the element names in the saved file, so renaming a property keeps the file
 * format, but changing an attribute's name stops existing files from mapping back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Flight.Sdk
{
    /// <summary>
    /// Every list starts empty so a new record can be appended to without null checks. Dates here
    /// are kept as yyyyMMdd text rather than DateTime values.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "NoticeInfo")]
    public class NoticeInfo
    {
        /// <summary>
        /// 最后清理日期
        /// </summary>
        [XmlElement("LastClearDate")]
        public string LastClearDate { get; set; } = "00010101";

        /// <summary>
        /// 最后的登陆者
        /// </summary>
        [XmlArray("LastLoginList")]
        public List<LastLoginInfo> LastLoginList { get; set; } = new List<LastLoginInfo>();

        /// <summary>
        /// 公司公告清单
        /// </summary>
        [XmlArray("BrokerNoticeList")]
        public List<BrokerNotice> BrokerNoticeList { get; set; } = new List<BrokerNotice>();

        /// <summary>
        /// 已处理过的通知单的ID列表
        /// </summary>
        [XmlArray("BrokerTradeNoticeList")]
        public List<BrokerTradeNotice> BrokerTradeNoticeList { get; set; } = new List<BrokerTradeNotice>();
    }

    /// <summary>
    /// One login entry whose date and account both default to empty strings.
    /// </summary>
    [XmlType(TypeName = "LastLoginInfo")]
    public class LastLoginInfo
    {
        /// <summary>
        /// 登陆日期
        /// </summary>
        [XmlElement("LastLoginDate")]
        public string LastLoginDate { get; set; } = string.Empty;

        /// <summary>
        /// 登陆用户
        /// </summary>
        [XmlElement("LastLoginAccount")]
        public string LastLoginAccount { get; set; } = string.Empty;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to recreate entries when reading a
        /// file back.
        /// </summary>
        public LastLoginInfo() { }

        /// <summary>
        /// Convenience constructor that sets both fields in one call; the date is stored as given,
        /// with no format check.
        /// </summary>
        public LastLoginInfo(string loginDate, string loginAccount)
        {
            LastLoginDate = loginDate;
            LastLoginAccount = loginAccount;
        }
    }

    /// <summary>
    /// The property BrokerName is stored in an element named BrokerNo, so the code and the file use
    /// different names for the same value.
    /// </summary>
    [XmlType(TypeName = "BrokerNotice")]
    public class BrokerNotice
    {
        /// <summary>
        /// 期货公司号
        /// </summary>
        [XmlElement("BrokerNo")]
        public string BrokerName { get; set; } = string.Empty;

        /// <summary>
        /// 公告内容
        /// </summary>
        [XmlArray("NoticeList")]
        public List<Notice> NoticeList { get; set; } = new List<Notice>();
    }

    /// <summary>
    /// One dated notice text; both fields are plain strings, defaulting to empty.
    /// </summary>
    [XmlType(TypeName = "Notice")]
    public class Notice
    {
        /// <summary>
        /// 公告日期
        /// </summary>
        [XmlElement("NoticeDate")]
        public string NoticeDate { get; set; } = string.Empty;

        /// <summary>
        /// 公告内容
        /// </summary>
        [XmlElement("Content")]
        public string Content { get; set; } = string.Empty;
    }

    /// <summary>
    /// One handled notice id and the yyyyMMdd date from which FutureQsNameToIdClass forgets it.
    /// </summary>
    [XmlType(TypeName = "BrokerTradeNotice")]
    public class BrokerTradeNotice
    {
        /// <summary>
        /// 交易通知書Id
        /// </summary>
        [XmlElement("NoticeId")]
        public string NoticeId { get; set; } = string.Empty;

        /// <summary>
        /// 过期日期
        /// </summary>
        [XmlElement("ClearDate")]
        public string ClearDate { get; set; } = string.Empty;
    }
}
