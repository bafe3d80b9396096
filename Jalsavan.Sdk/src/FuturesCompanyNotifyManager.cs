/*
 * Fetches a broker company's announcements over HTTP and returns only those the given user has not
 * been shown within the last few days, recording the shown ones in a per-user XML file.
 * GetNoticeStr looks up a counter for the account, downloads JSON and passes it to
 * ParseNoticeInfoObjToStr. That method gets the still-valid shown IDs from GetDealedNoticeID,
 * filters against them, appends new entries and calls SaveNoticeXml. The loaded NoticeInfo and its
 * owner live in static fields shared by all calls, and they are reloaded when a different
 * userAccount arrives.
 */
using Flight.Base;
using Privotec.Util;
using System.IO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Jalsavan.Sdk
{
    public class FuturesCompanyNotifyManager
    {
        #region 期货公司业务外联公告
        /// <summary>
        /// Loaded from the user's file and reused while the same userAccount calls; a different
        /// userAccount reloads it from that user's file.
        /// </summary>
        static NoticeInfo noticeInfo;
        /// <summary>
        /// Account whose file noticeInfo came from; GetDealedNoticeID compares it to decide whether
        /// the cached data can be reused.
        /// </summary>
        static string noticeInfoUser;
        /// <summary>
        /// 获取期货公司业务外联相关公告
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async static Task<string> GetNoticeStr(BrokerAccount account,string userAccount)
        {
            // Without a counter there is no company to query, so an empty string is returned
            // before any HTTP call or file access.
            var counter = CompanyCollection.GetCounter(account);
            if (counter == null)
            {
                return string.Empty;
            }
            var result = await HttpHelper.HttpGetStringAsync(string.Format(HttpManager.GetReplaceUrl(UrlType.CompanyNotifyUrl), counter.OutCompanyID),"application/x-www-form-urlencoded", 4000);
            return ParseNoticeInfoObjToStr( result, userAccount);
        }

        /// <summary>
        /// Returns a JSON array text of unseen notices, e.g. "[{...},{...}]" for two. It returns ""
        /// when none are new, when the input is empty, or when the input deserializes to no items.
        /// </summary>
        static string ParseNoticeInfoObjToStr(string str, string userAccount)
        {
            var noticeInfoList = new List<string>();
            if (!string.IsNullOrEmpty(str))
            {
                var noticeInfoObjList = JsonHelper.DeserializeObjectByString<List<CompanyNotice>>(str);
                if (noticeInfoObjList != null && noticeInfoObjList.Count > 0)
                {
                    // The per-user data is loaded inside this call, so noticeInfo is non-null for
                    // the loop below.
                    var dealedNoticeIDSet = GetDealedNoticeID(userAccount);

                    foreach (var noticeInfoObj in noticeInfoObjList)
                    {
                        if (!dealedNoticeIDSet.Contains(noticeInfoObj.Id))
                        {
                            noticeInfoList.Add(JsonHelper.SerializeObjectByModel(noticeInfoObj));
                            // Each notice returned now is recorded with a ClearDate five days
                            // ahead. Because ClearDate parses as midnight, a notice shown at 15:00
                            // on day D becomes eligible again from 00:00 on day D+5, about four
                            // days and nine hours later.
                            noticeInfo?.BrokerTradeNoticeList.Add(new BrokerTradeNotice() { NoticeId = noticeInfoObj.Id,ClearDate = DateTime.Now.AddDays(5).ToString("yyyyMMdd")});
                        }
                    }
                    // The file is rewritten whenever the response held notices, even if none were
                    // new, which also persists the expired entries removed in GetDealedNoticeID.
                    SaveNoticeXml(userAccount);
                }
            }
            return noticeInfoList.Count > 0 ? "[" + string.Join(",", noticeInfoList) + "]" : "";
        }

        static HashSet<string> GetDealedNoticeID(string userAccount)
        {
            HashSet<string> noticeIds = new HashSet<string>();
            // The file is read only on first use or when the user changes. When deserialization
            // returns null, a fresh NoticeInfo with empty lists is used instead.
            if(noticeInfo == null || noticeInfoUser != userAccount)
            {
                noticeInfoUser = userAccount;
                noticeInfo = XmlFileHelper.XmlDeserialize<NoticeInfo>(Path.Combine(ApplicationHelper.BaseDirectory, "users\\" + userAccount + "\\NotifCenter"), "BrokerTradeNotice");
                if (noticeInfo == null)
                {
                    noticeInfo = new NoticeInfo();
                }
            }

            // Iterating backwards lets RemoveAt drop entries without shifting the indexes still to
            // be visited. An entry expires once its ClearDate, read as midnight, is not later than
            // now. A ClearDate not in yyyyMMdd form makes ParseExact throw FormatException.
            for (int i = noticeInfo.BrokerTradeNoticeList.Count - 1; i >= 0; i--)
            {
                if (DateTime.ParseExact(noticeInfo.BrokerTradeNoticeList[i].ClearDate,"yyyyMMdd",null) <= DateTime.Now)
                {
                    noticeInfo.BrokerTradeNoticeList.RemoveAt(i);
                }
                else
                {
                    noticeIds.Add(noticeInfo.BrokerTradeNoticeList[i].NoticeId);
                }
            }

            return noticeIds;
        }

        static void SaveNoticeXml(string userAccount)
        {
            if (noticeInfo == null)
                return;
            string xmlStr = XmlFileHelper.XmlSerialize(noticeInfo);
            // Uses the same folder and name that GetDealedNoticeID reads, so the next load sees
            // what is written here.
            XmlFileHelper.WriteXml(Path.Combine(ApplicationHelper.BaseDirectory, "users\\" + userAccount + "\\NotifCenter"), "BrokerTradeNotice", xmlStr);
        }
        #endregion
    }


    #region 公告中心相关业务逻辑
    /// <summary>
    ///NoticeInfo数据类，对应标签<NoticeInfo>...</NoticeInfo>的内容
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "NoticeInfo")]
    public class NoticeInfo
    {
        /// <summary>
        /// 上一次清除公告日期
        /// </summary>
        [XmlElement("LastClearDate")]
        public string LastClearDate { get; set; } = "00010101";

        /// <summary>
        /// 上次登录集合
        /// </summary>
        [XmlArray("LastLoginList")]
        public List<LastLoginInfo> LastLoginList { get; set; } = new List<LastLoginInfo>();

        /// <summary>
        /// 券商公告数据内
        /// </summary>
        [XmlArray("BrokerNoticeList")]
        public List<BrokerNotice> BrokerNoticeList { get; set; } = new List<BrokerNotice>();

        /// <summary>
        /// 券商交易公告
        /// </summary>
        [XmlArray("BrokerTradeNoticeList")]
        public List<BrokerTradeNotice> BrokerTradeNoticeList { get; set; } = new List<BrokerTradeNotice>();
    }

    /// <summary>
    /// 上次登录信息类，对应标签<LastLoginDate>...</LastLoginDate><LastLoginAccount>...</LastLoginAccount>的内容
    /// </summary>
    [XmlType(TypeName = "LastLoginInfo")]
    public class LastLoginInfo
    {
        /// <summary>
        /// 上次登录日期
        /// </summary>
        [XmlElement("LastLoginDate")]
        public string LastLoginDate { get; set; } = string.Empty;

        /// <summary>
        /// 上次登录帐户
        /// </summary>
        [XmlElement("LastLoginAccount")]
        public string LastLoginAccount { get; set; } = string.Empty;
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while reading
        /// the file.
        /// </summary>
        public LastLoginInfo() { }
        public LastLoginInfo(string loginDate, string loginAccount)
        {
            LastLoginDate = loginDate;
            LastLoginAccount = loginAccount;
        }
    }

    /// <summary>
    /// 券商公告类，对应标签<BrokerNotice>...</BrokerNotice>的内容
    /// </summary>
    [XmlType(TypeName = "BrokerNotice")]
    public class BrokerNotice
    {
        /// <summary>
        /// 券商名称
        /// </summary>
        [XmlElement("BrokerNo")]
        public string BrokerName { get; set; } = string.Empty;

        /// <summary>
        /// 券商公告
        /// </summary>
        [XmlArray("NoticeList")]
        public List<Notice> NoticeList { get; set; } = new List<Notice>();
    }

    /// <summary>
    /// 公告类，对应标签<NoticeDate>...</NoticeDate><Content>...</Content>的内容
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
    /// 券商交易公告。
    /// </summary>
    [XmlType(TypeName = "BrokerTradeNotice")]
    public class BrokerTradeNotice
    {
        /// <summary>
        /// Compared against CompanyNotice.Id so that notices already returned are skipped.
        /// </summary>
        [XmlElement("NoticeId")]
        public string NoticeId { get; set; } = string.Empty;

        /// <summary>
        /// Expiry day in yyyyMMdd form; the entry is dropped once this day has begun.
        /// </summary>
        [XmlElement("ClearDate")]
        public string ClearDate { get; set; } = string.Empty;
    }

    #endregion

    /// <summary>
    /// JSON shape of one announcement in the company response. Id is the key for the shown-notice
    /// check, and the whole object is serialized again into the returned string.
    /// </summary>
    public class CompanyNotice
    {
        /// <summary>
        /// 公告编号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 公告标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 公告内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 公告内容类型
        /// </summary>
        public string Datatype { get; set; }

        /// <summary>
        /// 公告时间
        /// </summary>
        public string CTime { get; set; }
    }
}
