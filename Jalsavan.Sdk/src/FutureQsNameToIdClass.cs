/*
 * Maps broker names to broker ids, then uses an id to fetch that broker's trade notices and
 * returns only the notices this account has not yet been given. GetNoticeStr fills the name-to-id
 * dictionary once from a remote XML config. It then downloads the broker's notice JSON and drops
 * any notice id already recorded in the account's BrokerTradeNotice XML. New ids are recorded with
 * a clear date five days ahead, and the file is saved back. The notice record and its owning
 * account live in static fields, so GetDealedNoticeID must run before new entries are added and
 * before SaveNoticeXml writes them.
 */
using System.Xml;
using Privotec.Util;

namespace Jalsavan.Sdk;

public class FutureQsNameToIdClass
{
    /// <summary>
    /// Loaded from the account's file and reused while the same account calls; another account
    /// reloads it from its own file.
    /// </summary>
    private static FutureQsNameToIdClass _instance;
    private static NoticeInfo noticeInfo;
    private static string noticeInfoUser;

    /// <summary>
    /// Creates one shared instance on the first call and returns that same instance afterwards.
    /// </summary>
    public static FutureQsNameToIdClass Getinstance()
    {
        if (_instance == null)
        {
            _instance = new FutureQsNameToIdClass();
        }

        return _instance;
    }

    /// <summary>
    /// Keys are normalized broker names (the text before the first underscore, with the fixed
    /// suffix ensured); values are the qsid attribute text, which may be empty.
    /// </summary>
    private readonly Dictionary<string, string> _qsNametoIdDic = new();

    private FutureQsNameToIdClass()
    {
    }

    ///<summary>
    /// 从配置信息获取quoteServer名->Id字典
    ///</summary>
    private async Task<Dictionary<string, string>> GetQsNametoIdCacheDic()
    {
        // Only an empty dictionary triggers a fetch, so a failed or empty download is retried on
        // the next call rather than remembered.
        if (_qsNametoIdDic.Count == 0)
        {
            await GetQsNametoIdInfo();
        }

        return _qsNametoIdDic;
    }

    private async Task GetQsNametoIdInfo()
    {
        // Any exception from the download is swallowed, leaving the dictionary as it was.
        try
        {
            // 公共券商配置链接
            var FuturesUrl = "https://m.futures-config.example/futures/ctp_address.xml";
            var str = await HttpHelper.FlightHttpGetStringAsync(FuturesUrl,
                "application/x-www-form-urlencoded", 4000);
            if (!string.IsNullOrEmpty(str))
            {
                ParseAllBrokerInfoObjToDic(str);
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void ParseAllBrokerInfoObjToDic(string str)
    {
        var xmlDoc = new XmlDocument();
        try
        {
            xmlDoc.LoadXml(str);
            // Each /wlh_query_ctp/item element yields at most one dictionary entry.
            var xmlItems = xmlDoc.SelectNodes("/wlh_query_ctp/item");
            foreach (XmlNode node in xmlItems)
            {
                var qsName = string.Empty;
                if (node.Attributes["qsname"] != null)
                {
                    // For example, qsname "A_1" becomes "A" plus the suffix, while a name already
                    // containing the suffix is kept unchanged.
                    qsName = node.Attributes["qsname"].Value.Split('_')[0];
                    if (!qsName.Contains("期货"))
                    {
                        qsName += "期货";
                    }
                }

                var qsId = string.Empty;
                if (node.Attributes["qsid"] != null)
                {
                    qsId = node.Attributes["qsid"].Value;
                }

                // When two items normalize to the same name, the first one wins. Items without
                // qsname are skipped, but a missing qsid still stores an empty id.
                if (!string.IsNullOrEmpty(qsName) && !_qsNametoIdDic.ContainsKey(qsName))
                {
                    _qsNametoIdDic.Add(qsName, qsId);
                }
            }
        }
        catch (Exception e)
        {
            // On a parse failure, entries added so far are discarded so no partial map survives,
            // and the next lookup fetches again.
            _qsNametoIdDic.Clear();
        }
    }

    public async Task<string> GetNoticeStr(string companyName,string userAccount)
    {
        var qsNametoIdDic =await GetQsNametoIdCacheDic();
        // companyName must equal the normalized key exactly, suffix included; an unknown name
        // returns an empty string without requesting notices.
        if (qsNametoIdDic!=null && qsNametoIdDic.ContainsKey(companyName))
        {
            // The broker id fills the {0} placeholder of the notice URL template.
            var FuturesUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.TradeBrokerNotice),qsNametoIdDic[companyName]);
            var str = await HttpHelper.FlightHttpGetStringAsync(FuturesUrl,
                "application/x-www-form-urlencoded", 4000);
           
            return ParseNoticeInfoObjToStr(str, userAccount);
        }
        return string.Empty;
    }

    private static string ParseNoticeInfoObjToStr(string str, string userAccount)
    {
        var noticeList = new List<string>();
        if (!string.IsNullOrEmpty(str))
        {
            var companyNoticeList = JsonHelper.DeserializeObjectByString<List<CompanyNotice>>(str);
            if (companyNoticeList != null && companyNoticeList.Count > 0)
            {
                //deal repeat notice
                var dealedNoticeIdHa = GetDealedNoticeID(userAccount);
                // The GetDealedNoticeID call above also loads noticeInfo for this account and
                // prunes expired entries, which the Add below relies on.
                foreach (var companyNotice in companyNoticeList)
                {
                    if (!dealedNoticeIdHa.Contains(companyNotice.Id))
                    {
                        noticeList.Add(JsonHelper.SerializeObjectByModel(companyNotice));
                        // Each new notice stays suppressed until its clear date, written as five
                        // days after today in yyyyMMdd form.
                        noticeInfo.BrokerTradeNoticeList.Add(new BrokerTradeNotice
                        {
                            NoticeId = companyNotice.Id,
                            ClearDate = DateTime.Now.AddDays(5).ToString("yyyyMMdd")
                        });
                    }
                }

                //save BrokerTradeNotice.xml
                SaveNoticeXml(userAccount);
            }
        }

        // An empty string comes back when the response is empty, nothing deserializes or every
        // notice was already seen. The XML is saved only when the deserialized list is non-empty.
        if (noticeList.Count > 0)
        {
            // The result is a JSON array built from each new notice serialized on its own.
            return "[" + string.Join(",", noticeList) + "]";
        }

        return "";
    }

    private static HashSet<string> GetDealedNoticeID(string userAccount)
    {
        HashSet<string> noticeIdHa = new();
        // The record is read from disk only when none is held or the account differs from the last
        // one; otherwise the in-memory record is reused.
        if (noticeInfo == null || noticeInfoUser != userAccount)
        {
            noticeInfoUser = userAccount;
            noticeInfo = XmlHelper.XmlDeserialize<NoticeInfo>(
                Path.Combine(ApplicationHelper.BaseDirectory, @"users\" + userAccount + @"\NotifCenter"),
                "BrokerTradeNotice");
            // A missing or unreadable file yields a fresh, empty record.
            if (noticeInfo == null)
            {
                noticeInfo = new NoticeInfo();
            }
        }

        //remove invalid data and repeat check
        for (int i = noticeInfo.BrokerTradeNoticeList.Count - 1; i >= 0; i--)
        {
            //clear data
            if (DateTime.ParseExact(noticeInfo.BrokerTradeNoticeList[i].ClearDate, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture) <= DateTime.Now)
            {
                // Walking backwards lets RemoveAt run without skipping an entry. A parsed clear
                // date is midnight, so an entry expires on its clear date itself.
                noticeInfo.BrokerTradeNoticeList.RemoveAt(i);
                continue;
            }
            noticeIdHa.Add(noticeInfo.BrokerTradeNoticeList[i].NoticeId);
        }

        return noticeIdHa;
    }

    private static void SaveNoticeXml(string userAccount)
    {
        // Writes the whole static record, including entries pruned in memory, into the account's
        // NotifCenter folder.
        var xml = XmlHelper.XmlSerialize(noticeInfo);
        XmlHelper.WriteXml(Path.Combine(ApplicationHelper.BaseDirectory, @"users\" + userAccount + @"\NotifCenter"),
            "BrokerTradeNotice", xml);
    }
}
