/*
 * Builds a list of news or notice items from one of four reply formats, one constructor per
 * format, and exposes them through the data list and, for paged JSON, the Offset string. The XML
 * constructor reads a DataResponseV2, skips entries marked with op 1, fills a link template taken
 * from the shared info tree and unpacks key=value properties. The RSS constructor reads channel
 * items. The two JSON constructors convert the text with JsonToXElement and walk its item list. In
 * the XML and RSS constructors a failure ends parsing but keeps the items already added, while the
 * JSON constructors catch per item and skip only the failing one.
 */
using Privotec.Core;
using Privotec.Core.Data;
using Privotec.Core.Protocols;
using Privotec.Util;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Jalsavan.Sdk {

    /// <summary>
    /// One parsed entry. Which fields get values depends on the constructor. The XML reply sets id,
    /// time, title, security, url, properties, summary, ctime and sctime. RSS sets time, title, url
    /// and summary. The page JSON sets time, title, url and id. The notice JSON sets time, title
    /// and url.
    /// </summary>
    public struct InfoReplyDataItem {
        public Privotec.Core.Security security { get; set; }
        public DateTime time { get; set; }
        public DateTime ctime { get; set; }
        public DateTime sctime { get; set; }
        public string title { get; set; }
        public string url { get; set; }
        public string id { get; set; }
        public string summary { get; set; }
        public string properties { get; set; }
        public string extra_name { get; set; }
        public bool show_date { get; set; }
    }

    public class InfoReplyData : ReplyData{
        public InfoReplyData(DataResponseV2 data_response) {
            try {
                if(data_response.IsBad) return;

                string responseText = data_response.AsString();
                // Checked again after AsString. If either check fails, the constructor returns
                // with an empty list.
                if(data_response.IsBad) return;
                // \x01 characters are removed because XML 1.0 does not allow that control
                // character, and XElement.Parse would throw on it.
                string xml = responseText.Replace("\x01", "");
                // When the text contains this marker, it is replaced by closing tags for stock,
                // data, dataset and infodata, so the element tree can be parsed as a whole.
                if(xml.Contains("sto[…]")) {
                    xml = xml.Replace("sto[…]", "stock></data></dataset></infodata>");
                }
                XElement doc = XElement.Parse(xml);

                // The dataset element's infoid attribute selects the info tree node whose Url
                // serves as the template for every item link. A missing element or attribute
                // throws here, and the catch leaves the list empty.
                int info_id = Convert.ToInt32(doc.XPathSelectElement("/dataset").Attribute("infoid").Value);
                Privotec.Core.InfoTreeNode info_node = DataCenterWrap.info_tree.GetTreeNode(info_id);

                var dataNodes = doc.XPathSelectElements("/dataset/data");
                foreach(XElement dataNode in dataNodes) {
                    XElement op = dataNode.Element("op");
                    // Entries whose op child is "1" are skipped. An entry without an op element is
                    // kept.
                    if(null != op && op.Value == "1") continue;

                    // time is a Unix timestamp in seconds. A missing time, id, code, title or
                    // properties element throws a NullReferenceException, and the outer catch then
                    // ends the whole loop.
                    DateTime nodeTime = PrivotecHelper.UnixTimeStampToDateTime(Convert.ToInt64(dataNode.Element("time").Value));
                    string id = dataNode.Element("id").Value;
                    // In the template, %3 becomes the item date as eight digits in yyyyMMdd form
                    // and {guid} becomes the item id. A template without these markers is used
                    // unchanged.
                    string nodeUrl = info_node.Url.Replace("%3", nodeTime.ToString("yyyyMMdd"));
                    nodeUrl = nodeUrl.Replace("{guid}", id);

                    // code has the form market:symbol. The market part is an old numeric ID parsed
                    // as Int16 and mapped through Market.ParseFromOldID. A code without a colon
                    // fails on codeArr[1] and ends parsing.
                    string[] codeArr = dataNode.Element("code").Value.Split(':');
                    Security security = new Security(Market.ParseFromOldID(Convert.ToInt16(codeArr[0])), codeArr[1]);
                    string title = dataNode.Element("title").Value;
                    string properties = dataNode.Element("properties").Value;

                    long ctimeAsLong = 0;
                    long sctimeAsLong = 0;
                    string summary = "";
                    // properties holds one key=value pair per line. Keys must match exactly, lines
                    // without '=' are ignored, and a key repeated later overwrites the earlier
                    // value.
                    if(properties.Length > 0) {
                        foreach(string item in properties.Split('\n')) {
                            string[] keyValueArr = item.Split('=');
                            if(keyValueArr.Length > 1) {
                                if(keyValueArr[0] == "summ") {
                                    if(keyValueArr.Length > 2) { //summary中包含等号
                                        if(item.Length > 5) {
                                            int len = item.Length;
                                            // Takes everything after the five-character prefix
                                            // summ=. For summ=a=b the split gives three parts, so
                                            // the summary becomes a=b instead of just a.
                                            summary = item.Substring(5, len - 5);
                                        }
                                    } else {
                                        summary = keyValueArr[1];
                                    }
                                }
                                if(keyValueArr[0] == "ctime") {
                                    // A non-numeric ctime or sctime makes Convert.ToInt64 throw,
                                    // which ends parsing for the whole reply.
                                    ctimeAsLong = Convert.ToInt64(keyValueArr[1]);
                                }
                                if(keyValueArr[0] == "sctime") {
                                    sctimeAsLong = Convert.ToInt64(keyValueArr[1]);
                                }
                            }
                        }
                    }

                    //ctime为后台入库时突发新闻的stocktime
                    InfoReplyDataItem dataItem = new InfoReplyDataItem() {
                        id = id,
                        time = nodeTime, 
                        title = title, 
                        security = security, 
                        url = nodeUrl, 
                        properties = properties, 
                        summary = summary, 
                        ctime = PrivotecHelper.UnixTimeStampToDateTime(ctimeAsLong),
                        sctime = PrivotecHelper.UnixTimeStampToDateTime(sctimeAsLong)
                    };
                    // ctime replaces the item time only when it was actually supplied. With no
                    // ctime key, ctimeAsLong stays 0 and converts to a year-1970 time, so the year
                    // test still passes. The >= 1000 test is what keeps the original time in that
                    // case.
                    if(dataItem.ctime.Year >= 1970 && ctimeAsLong >= 1000) {
                        dataItem.time = dataItem.ctime;
                    }
                    data.Add(dataItem);
                }
            }
            catch(Exception ex) {
                // Logs the error. Items added before the failure stay in data.
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Reads a document whose root is channel with item children. time comes from pubDate, url
        /// from clientlink and summary from description. An empty string gives an empty list.
        /// </summary>
        public InfoReplyData(string rss_xml) {
            if(string.IsNullOrEmpty(rss_xml)) { return; }

            // Any failure below is swallowed without logging, and the items parsed so far are
            // kept.
            try {
                XElement xml = XElement.Parse(rss_xml);
                var dataNodes = xml.XPathSelectElements("/channel/item");
                foreach(XElement dataNode in dataNodes) {
                    // DateTime.Parse uses the current culture, so which pubDate formats are
                    // accepted depends on the process culture. A date that cannot be parsed throws
                    // and ends the loop.
                    DateTime nodeTime = DateTime.Parse(dataNode.Element("pubDate").Value);
                     

                    string title = dataNode.Element("title").Value;
                    string clientlink = dataNode.Element("clientlink").Value;
                    string description = dataNode.Element("description").Value;
                    InfoReplyDataItem dataItem = new InfoReplyDataItem() {
                        time = nodeTime,
                        title = title,
                        url = clientlink,
                        summary = description,
                    };
                    data.Add(dataItem);
                }

            }
            catch { }
        }

        /// <summary>
        /// Starts empty for the parsing constructors. The list constructor replaces it with the
        /// caller's list.
        /// </summary>
        public List<InfoReplyDataItem> data {
            get;
        } = new List<InfoReplyDataItem>();

        /// <summary>
        /// Set only by the page JSON constructor, from a top-level offset field. It stays empty
        /// otherwise.
        /// </summary>
        public string Offset { get; set; } = string.Empty;

        /// <summary>
        /// 信息页面数据
        /// </summary>
        public InfoReplyData(string jsonString,bool isForeign,bool isCMEMarket = false) {
            // isForeign switches between camelCase field names (pageItems, pcUrl, ctime) and
            // snake_case ones (page_items, pc_url, create_time). isCMEMarket makes the time a
            // millisecond Unix timestamp instead of a second one.
            if(string.IsNullOrEmpty(jsonString)) return;
            try {
                XElement json = jsonString.JsonToXElement();
                // Only a code of "0" is processed. A missing code element throws, and the outer
                // catch logs it.
                if(json.Element("code").Value == "0") {
                    XElement jsonData = json.Element("data");
                    if(jsonData != null) {
                        XElement page_items = isForeign ? jsonData.Element("pageItems") : jsonData.Element("page_items");

                        // offset is read from the top level of the reply, beside code and data,
                        // not from inside data.
                        XElement offsetNode = json.Element("offset");
                        if(offsetNode != null)
                            Offset = offsetNode.Value;
                        
                        if(page_items != null) {
                            // These are declared outside the loop. An item lacking any of title,
                            // url, time or seq therefore keeps the previous item's title, url and
                            // time, with an empty id. On the first item they are still empty, so
                            // Convert.ToInt64("") throws and the per-item catch logs it.
                            string nodeTitle = "";
                            string nodeUrl = "";
                            string nodeTime = "";
                            foreach(var per_item in page_items.Elements()) {
                                try {
                                    XElement TitleA = per_item.Element("title");
                                    XElement UrlA = isForeign ? per_item.Element("pcUrl") : per_item.Element("pc_url");
                                    XElement TimeA = isForeign ? per_item.Element("ctime") : per_item.Element("create_time");
                                    XElement id_x = per_item.Element("seq");
                                    string id = "";

                                    if(TitleA != null && UrlA != null && TimeA != null && id_x != null) {
                                        nodeTitle = TitleA.Value;
                                        nodeUrl = UrlA.Value;
                                        nodeTime = TimeA.Value;
                                        id = id_x.Value;
                                    }

                                    DateTime nodeDataTime;
                                    long timeStamp = Convert.ToInt64(nodeTime);
                                    if(isCMEMarket == true)
                                        nodeDataTime = PrivotecHelper.UnixMilliTimeStampToDateTime(timeStamp);
                                    else
                                        nodeDataTime = PrivotecHelper.UnixTimeStampToDateTime(timeStamp);

                                    // Only the title goes through GetPlainHtmlValue. The url is
                                    // stored as received.
                                    string title = PrivotecHelper.GetPlainHtmlValue(nodeTitle);

                                    InfoReplyDataItem dataItem = new InfoReplyDataItem() {
                                        time = nodeDataTime,
                                        title = title,
                                        url = nodeUrl,
                                        id = id
                                    };
                                    data.Add(dataItem);
                                } catch(Exception ex) {

                                    // A failing item is logged and skipped, and the loop continues
                                    // with the next one.
                                    APMLogger.AddQuoteExceptionAndLocal(ex, "_LegacyWrap.InfoReplyData", "");
                                }
                            }
                        }
                    }
                }
            } catch(Exception ex) {

                APMLogger.AddQuoteExceptionAndLocal(ex, "_LegacyWrap.InfoReplyData", "");
            }
        }

        /// <summary>
        /// APP风险提示页面使用
        /// </summary>
        public InfoReplyData(string str_json,int json_length) {
            // Items carry title, url and ctime in seconds under result. As in the page
            // constructor, the three values outlive each iteration, so an item missing any of them
            // reuses the previous item's values.
            if(string.IsNullOrEmpty(str_json)) return;
            try {
                XElement json = str_json.JsonToXElement();
                // Only errorcode "0" is processed. Errors at either level are swallowed without
                // logging, and a failing item is simply left out.
                if(json.Element("errorcode").Value == "0") {
                    XElement result = json.Element("result");
                    if(result != null) {
                        string nodeTitle = "";
                        string nodeUrl = "";
                        string nodeTime = "";
                        foreach(var per_item in result.Elements()) {
                            try {
                                XElement TitleA = per_item.Element("title");
                                XElement UrlA = per_item.Element("url");
                                XElement TimeA = per_item.Element("ctime");

                                if(TitleA != null && UrlA != null && TimeA != null) {
                                    nodeTitle = TitleA.Value;
                                    nodeUrl = UrlA.Value;
                                    nodeTime = TimeA.Value;
                                }

                                DateTime nodeDataTime = PrivotecHelper.UnixTimeStampToDateTime(Convert.ToInt64(nodeTime));
                                InfoReplyDataItem dataItem = new InfoReplyDataItem() {
                                    time = nodeDataTime,
                                    title = nodeTitle,
                                    url = nodeUrl
                                };
                                data.Add(dataItem);
                            } catch(Exception ex) {


                            }
                        }
                    }
                }
            } catch(Exception ex) {


            }
        }

        public InfoReplyData(List<InfoReplyDataItem> data) {
            // Adopts the given list itself, not a copy, so later changes through either reference
            // are shared. A null argument leaves data null.
            this.data = data;
        }
    }
}
