/*
 * Turns a broker name into an id and fetches that broker's recent notices, returning just the ones
 * the given user has not yet been handed. The name-to-id map comes from a remote XML list. It is
 * parsed into the singleton's dictionary and downloaded again while that dictionary is still
 * empty. GetNoticeStr looks up the id and downloads a JSON array of notices. It filters the array
 * against a per-user XML record of notice ids, adds the new ids to that record and saves it. The
 * static noticeInfo and noticeInfoUser fields hold one user's record at a time, so switching users
 * reloads it from disk.
 */
using Jalsavan.Sdk;
using Privotec.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Flight.Sdk
{
    public class FutureQsNameToIdClass
    {
        private static FutureQsNameToIdClass _instance = null;
        private static NoticeInfo noticeInfo;
        private static string noticeInfoUser;
        /// <summary>
        /// Filled by ParseAllBrokerInfoObjToDic; an empty map is treated as not loaded yet.
        /// </summary>
        private Dictionary<string, string> _qsNametoIdDic = new Dictionary<string, string>();//key:qsname,value:qsid

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object afterwards,
        /// so the cached map is shared by all callers.
        /// </summary>
        public static FutureQsNameToIdClass Getinstance()
        {
            if( null == _instance)
            {
                _instance = new FutureQsNameToIdClass();
            }
            return _instance;
        }

        /// <summary>
        /// A failed or empty download leaves the map empty, so the next call downloads again
        /// instead of caching the failure.
        /// </summary>
        private async Task<Dictionary<string, string>> GetQsNametoIdCacheDic()
        {
            if( 0 == _qsNametoIdDic.Count)
            {
                await GetQsNametoIdInfo();
            }
            return _qsNametoIdDic;
        }

        private async Task GetQsNametoIdInfo()
        {
            try
            {
                // Any exception thrown while downloading is swallowed by the catch below, leaving
                // the map as it was.
                string strInfo = await HttpHelper.FlightHttpGetStringAsync("https://m.broker-list.example/futures/ctp_address.xml", "application/x-www-form-urlencoded", 4000);
                if (!string.IsNullOrEmpty(strInfo))
                {
                    ParseAllBrokerInfoObjToDic(strInfo);
                }
            }
            catch { }
        }

        private void ParseAllBrokerInfoObjToDic(string str)
        {
            XmlDocument AllBrokerInfoDoc = new XmlDocument();
            try
            {
                AllBrokerInfoDoc.LoadXml(str);
                // Each item element under the wlh_query_ctp root supplies one qsname/qsid pair;
                // other elements are ignored.
                XmlNodeList BrokerInfoNodes = AllBrokerInfoDoc.SelectNodes("/wlh_query_ctp/item");

                foreach (XmlNode node in BrokerInfoNodes)
                {
                    string qsname = string.Empty;
                    if (null != node.Attributes["qsname"])
                    {
                        // Keeps the text before the first underscore and appends the suffix
                        // literal unless it is already present, so a qsname of X_2 becomes X plus
                        // the suffix and variants of one broker share a key.
                        qsname = node.Attributes["qsname"].Value.Split(new char[] { '_' })[0];
                        if (!qsname.Contains("期货"))
                        {
                            qsname += "期货";
                        }
                    }

                    string qsid = string.Empty;
                    if (null != node.Attributes["qsid"])
                    {
                        qsid = node.Attributes["qsid"].Value;
                    }

                    // Items with no qsname are skipped, for duplicate names the first qsid wins,
                    // and a missing qsid is stored as an empty string.
                    if (!string.IsNullOrEmpty(qsname) && !_qsNametoIdDic.ContainsKey(qsname))
                    {
                        _qsNametoIdDic.Add(qsname, qsid);
                    }
                }
            }
            catch
            {
                // XML that fails to parse drops everything added so far, so the map ends up either
                // complete or empty and the next lookup retries.
                _qsNametoIdDic.Clear();
            }
        }

        /// <summary>
        /// companyName must equal a normalized key exactly (text before any underscore, plus the
        /// suffix); an unknown name returns an empty string without any request.
        /// </summary>
        public async Task<string> GetNoticeStr(string companyName, string userAccount)
        {
            var qsNametoIdDic = await GetQsNametoIdCacheDic();
            if (qsNametoIdDic != null && qsNametoIdDic.ContainsKey(companyName))
            {
                string currentListUrl = string.Format("http://notice-api.example/ljapi/futures/notice/recent/?qsid={0}&wtid=6675&platform=pc", qsNametoIdDic[companyName]);
                string result = await HttpHelper.FlightHttpGetStringAsync(currentListUrl, "application/x-www-form-urlencoded", 4000);
                // A null or empty response gives an empty string, while text that is not a JSON
                // array makes JArray.Parse throw to the caller.
                return ParseNoticeInfoObjToStr(result, userAccount);
            }
            return string.Empty;
        }

        private static string ParseNoticeInfoObjToStr(string str, string userAccount)
        {
            List<string> NoticeArray = new List<string>();
            if (!string.IsNullOrEmpty(str))
            {
                JArray NoticeObjArray = JArray.Parse(str);
                if (NoticeObjArray != null && NoticeObjArray.Count > 0)
                {
                    // Must run before the loop because it loads the user's record into noticeInfo,
                    // which the loop appends to, and prunes expired ids from it.
                    HashSet<string> DealedNoticeIDSet = GetDealedNoticeID(userAccount);
                    foreach (JToken NoticeObj in NoticeObjArray)
                    {
                        if (!DealedNoticeIDSet.Contains(NoticeObj["id"].ToString()))
                        {
                            NoticeArray.Add(NoticeObj.ToString());
                            // The clear date is today plus five days as yyyyMMdd. Once that date's
                            // midnight has passed, GetDealedNoticeID drops the id, and the same
                            // notice can then be returned again.
                            noticeInfo.BrokerTradeNoticeList.Add(new BrokerTradeNotice() { NoticeId = NoticeObj["id"].ToString(), ClearDate = DateTime.Now.AddDays(5).ToString("yyyyMMdd") });
                        }
                    }
                    // Saved whenever the response has entries, even with none new, so removals of
                    // expired ids are persisted as well.
                    SaveNoticeXml(userAccount);
                }
            }
            if (NoticeArray.Count > 0)
            {
                // Each item keeps its original JSON text, so the result is a JSON array of the
                // unseen notices.
                return "[" + string.Join(",", NoticeArray) + "]";
            }
            else
            {
                return "";
            }
        }

        private static HashSet<string> GetDealedNoticeID(string userAccount)
        {
            HashSet<string> DealedNoticeIDSet = new HashSet<string>();
            // The file is read while noticeInfo is null or another user calls, so later calls of
            // the same user use the in-memory copy.
            if (noticeInfo == null || noticeInfoUser != userAccount)
            {
                noticeInfoUser = userAccount;
                // The record sits under users\<account>\NotifCenter in the application directory
                // with the name BrokerTradeNotice, the same place SaveNoticeXml writes to. A null
                // result starts an empty record.
                noticeInfo = XmlHelper.XmlDeserialize<NoticeInfo>(System.IO.Path.Combine(ApplicationHelper.BaseDirectory, @"users\" + userAccount + @"\NotifCenter"), "BrokerTradeNotice");
                if (noticeInfo == null)
                {
                    noticeInfo = new NoticeInfo();
                }
            }
            //清理过期通知单
            for (int i = noticeInfo.BrokerTradeNoticeList.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift entries still to be visited.
                // ClearDate must be exactly yyyyMMdd or ParseExact throws, and an entry is dropped
                // from the start of its clear date.
                if (DateTime.ParseExact(noticeInfo.BrokerTradeNoticeList[i].ClearDate, "yyyyMMdd", null) <= DateTime.Now)
                {
                    noticeInfo.BrokerTradeNoticeList.RemoveAt(i);
                }
                else
                {
                    DealedNoticeIDSet.Add(noticeInfo.BrokerTradeNoticeList[i].NoticeId);
                }
            }
            return DealedNoticeIDSet;
        }

        /// <summary>
        /// Writes the whole shared record, including the entries ParseNoticeInfoObjToStr just added
        /// for this user.
        /// </summary>
        private static void SaveNoticeXml(string userAccount)
        {
            string NoticeXmlStr = XmlHelper.XmlSerialize(noticeInfo);
            XmlHelper.WriteXml(System.IO.Path.Combine(ApplicationHelper.BaseDirectory, @"users\" + userAccount + @"\NotifCenter"), "BrokerTradeNotice", NoticeXmlStr);
        }
    }
}
