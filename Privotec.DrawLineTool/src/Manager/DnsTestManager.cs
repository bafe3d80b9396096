/*
 * Keeps a process-wide table of fallback host names, read from two XML files in the workspace
 * folder next to the entry assembly, and answers lookups for a given main host. The constructor
 * runs once, through the static Instance. It probes name resolution, loads FuturesDNS.xml and then
 * DNSTest.xml synchronously, and starts a background download of each file after loading it. A
 * download rewrites the file on disk only when its timestamp differs. The in-memory tables are not
 * reloaded, so fresh content is seen by the next process that constructs the manager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Privotec.Util;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Threading.Tasks;
using System.Net;

namespace Privotec.DrawLineTool.Manager
{
    public class DnsTestManager
    {
        /// <summary>
        /// Timestamp attributes of the local DNSTest.xml and FuturesDNS.xml as loaded, empty when
        /// the file or attribute is missing. The update tasks compare downloaded timestamps against
        /// these to skip rewriting an unchanged file.
        /// </summary>
        private string dnsTestTime = string.Empty;
        private string futuresDNSTime = string.Empty;

        public ConcurrentDictionary<string, string> DnsMainIp = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Exact main host name to its list of backup host names. It is filled from the non-module
        /// hosts of FuturesDNS.xml and then from DNSTest.xml, whose entries replace earlier ones
        /// with the same name.
        /// </summary>
        private Dictionary<string, List<string>> HostBackups = new Dictionary<string, List<string>>();

        /// <summary>
        /// Template substring to its replacement substrings, taken from FuturesDNS.xml hosts marked
        /// isHostModule. GetHostbackups swaps the template inside a longer host name for each
        /// replacement.
        /// </summary>
        private Dictionary<string, List<string>> _hostModuleDic = new Dictionary<string, List<string>>();
        private DnsTestManager()
        {
            // Order matters: DNSTest.xml is loaded after FuturesDNS.xml so its entries overwrite
            // same-named backups. Each Update call starts a detached task, so construction does
            // not wait for the network.
            CreateJalsavanDnsTcpClient();
            LoadFuturesDNS();
            UpdateFuturesDNSXml();
            
            LoadDnsTest();
            UpdateDNSTestXml();
        }



        /// <summary>
        /// 测试网络连通情况
        /// </summary>
        private void CreateJalsavanDnsTcpClient()
        {
            try
            {
                // A resolution failure throws and is logged as a warning below, so construction
                // continues. 53 is the standard DNS port.
                IPAddress[] dnsIPList = Dns.GetHostAddresses("slavedns.quoteprovider.example");
                if (dnsIPList.Length > 0)
                {
                    IPEndPoint dnsEndPoint = new IPEndPoint(dnsIPList[0], 53);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogWarn("连接行情DNS服务器失败:" + ex.ToString());
            }
        }



        /// <summary>
        /// 获取主域名的备用域名
        /// </summary>
        /// <param name="MainHost">主域名</param>
        public List<string> GetHostbackups(string MainHost)
        {
            // An exact match wins over template matching. ToList hands back a copy, so callers
            // cannot change the stored list. A null MainHost makes ContainsKey throw.
            if (HostBackups.ContainsKey(MainHost))
            {
                return HostBackups[MainHost].ToList();
            }

            // Only the first template contained in MainHost is used, in dictionary enumeration
            // order, and Replace swaps every occurrence. Example: template "abc" with values
            // ["def", "ghi"] turns "q-abc.net" into ["q-def.net", "q-ghi.net"].
            foreach (var key in _hostModuleDic.Keys)
            {
                if (MainHost.Contains(key))
                {
                    var tmp = new List<string>();
                    foreach (var val in _hostModuleDic[key])
                    {
                        tmp.Add(MainHost.Replace(key, val));
                    }
                    return tmp;
                }
            }
           
            // No match yields an empty list rather than null.
            return new List<string>();
        }


        /// <summary>
        /// 获取程序所在目录
        /// </summary>
        private string GetDirectoryName()
        {
            // GetEntryAssembly can return null when there is no managed entry point, so the
            // executing assembly is the fallback.
            Assembly entryApp = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var directoryName = Path.GetDirectoryName(entryApp.Location);
            // GetDirectoryName returns null for a root path. An empty string then makes
            // Path.Combine produce a path relative to the current directory.
            if (string.IsNullOrEmpty(directoryName))
            {
                directoryName = string.Empty;
            }
            return directoryName;
        }

        /// <summary>
        /// 获取hosts节点的timestamp属性
        /// </summary>
        /// <param name="xml_doc"></param>
        private string GetTimeStampAttribute(XmlDocument xml_doc)
        {
            // A missing root, attribute collection or timestamp gives an empty string rather than
            // null, so callers can compare the result directly.
            var dataCenterNode = xml_doc.SelectSingleNode("/hosts");
            if (dataCenterNode != null && dataCenterNode.Attributes != null && dataCenterNode.Attributes.Count > 0)
            {
                var timeStampAttr = dataCenterNode.Attributes["timestamp"];
                if (timeStampAttr != null)
                {
                    return timeStampAttr.Value;
                }
            }
            return string.Empty;
        }



        #region FuturesDNS.xml
        /// <summary>
        /// 获取FuturesDNS.xml的路径
        /// </summary>
        private string GetFuturesDNSPath()
        {
            return Path.Combine(GetDirectoryName(), @"workspace\FuturesDNS.xml");
        }

        /// <summary>
        /// 加载FuturesDNS.xml文件
        /// </summary>
        private void LoadFuturesDNS()
        {
            try
            {
                var xml_doc = new XmlDocument();
                // A null resolver stops the document from fetching external resources such as DTDs
                // while loading.
                xml_doc.XmlResolver = null;
                var futuresDNSPath = GetFuturesDNSPath();
                if (File.Exists(futuresDNSPath))
                {
                    xml_doc.Load(futuresDNSPath);
                    string timestamp = GetTimeStampAttribute(xml_doc);
                    futuresDNSTime = timestamp;

                    var dataCenterNodeList = xml_doc.SelectNodes("/hosts/host");
                    if (dataCenterNodeList != null)
                    {
                        foreach (XmlNode node in dataCenterNodeList)
                        {
                            if (node.Attributes != null && node.Attributes.Count > 0)
                            {
                                var nameAttr = node.Attributes["main"];
                                if (nameAttr != null)
                                {
                                    // isHostModule is matched case-insensitively against "TRUE".
                                    // When it is absent or false, the host's children become exact
                                    // backups; otherwise they become template replacements. Each
                                    // host therefore fills only one of the two lists.
                                    var isHostModule = false;
                                    var isHostModuleAttr = node.Attributes["isHostModule"];
                                    if (isHostModuleAttr != null)
                                    {
                                        isHostModule = isHostModuleAttr.Value.ToUpper().Equals("TRUE");
                                    }
                                    var name = nameAttr.Value;
                                    var data = new List<string>();
                                    var tmp = new List<string>();
                                    // Each child's InnerXml is taken as one host name, so any
                                    // markup inside a child is kept as text.
                                    foreach (XmlNode innerNode in node.ChildNodes)
                                    {
                                        if (isHostModule)
                                        {
                                            data.Add(innerNode.InnerXml);
                                        }
                                        else
                                        {
                                            tmp.Add(innerNode.InnerXml);
                                        }
                                    }

                                    // Empty lists are not stored, so a host without children
                                    // leaves an earlier same-named entry in place. A later
                                    // duplicate that has children replaces it.
                                    if (data.Count>0)
                                    {
                                        _hostModuleDic[name] = data;
                                    }

                                    if (tmp.Count > 0)
                                    {
                                        HostBackups[name] = tmp;
                                    }
                                   
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogWarn("加载FuturesDNS.xml异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新FuturesDNS.xml文件
        /// </summary>
        private void UpdateFuturesDNSXml()
        {
            // The task is not awaited. Exceptions are caught inside it and logged, so none escape
            // to the constructor.
            Task.Run(async () =>
            {
                try
                {
                    var directoryName = GetDirectoryName();
                    string datacenter_xml = Path.Combine(directoryName, @"workspace\FuturesDNS.xml");

                    string retStr = await HttpHelper.HttpGetStringAsync("http://futures.quoteprovider.example/v1/api/fileInfo/FuturesDNS.xml", "application/x-www-form-urlencoded", 4000, null, null, null, null);
                    // An empty response leaves the local file untouched.
                    if (string.IsNullOrEmpty(retStr))
                    {
                        return;
                    }
                    var xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(retStr);

                    var timestamp = GetTimeStampAttribute(xmlDoc);
                    // A remote file whose timestamp equals the loaded one is not rewritten. When
                    // both lack the attribute, they compare equal as empty strings, so nothing is
                    // written then either.
                    if (futuresDNSTime == timestamp)
                    {
                        return;
                    }

                    // Only the local file is overwritten; the dictionaries keep what was loaded.
                    // Save throws into the catch below if the workspace folder does not exist.
                    xmlDoc.Save(datacenter_xml);
                }
                catch (Exception ex)
                {
                    Util.LogHelper.Quote.LogError("更新FuturesDNS.xml异常：" + ex.ToString());
                }
            });
        }
        #endregion
        #region DNSTest.xml
        /// <summary>
        /// 获取DNSTest.xml的路径
        /// </summary>
        private string GetDnsTestPath()
        {
            return Path.Combine(GetDirectoryName(), "workspace", "DNSTest.xml");
        }

        /// <summary>
        /// 加载DNSTest.xml文件
        /// </summary>
        private void LoadDnsTest()
        {
            try
            {
                var xml_doc = new XmlDocument();
                xml_doc.XmlResolver = null;
                var dnsTestPath = GetDnsTestPath();
                if (File.Exists(dnsTestPath))
                {
                    xml_doc.Load(dnsTestPath);
                    var root = xml_doc.SelectSingleNode("/hosts");
                    dnsTestTime = GetTimeStampAttribute(xml_doc);
                    var dataCenterNodeList = xml_doc.SelectNodes("/hosts/host");
                    if (dataCenterNodeList != null)
                    {
                        foreach (XmlNode node in dataCenterNodeList)
                        {
                            if (node.Attributes != null && node.Attributes.Count > 0)
                            {
                                var nameAttr = node.Attributes["main"];
                                if (nameAttr != null)
                                {
                                    var name = nameAttr.Value;
                                    // Unlike FuturesDNS.xml, every host with a main attribute
                                    // replaces the stored entry, even with an empty list, and
                                    // nothing goes into the template table.
                                    var tmp = new List<string>();
                                    foreach (XmlNode innerNode in node.ChildNodes)
                                    {
                                        tmp.Add(innerNode.InnerXml);
                                    }
                                    HostBackups[name] = tmp;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogWarn("加载DNSTest.xml异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新-DNSTest.xml文件
        /// </summary>
        private void UpdateDNSTestXml()
        {
            Task.Run(async () =>
            {
                try
                {
                    var directoryName = GetDirectoryName();
                    string datacenter_xml = Path.Combine(directoryName, @"workspace\DNSTest.xml");
                    string retStr = await HttpHelper.HttpGetStringAsync("http://www.quoteprovider.example/DNSTest.xml", "application/x-www-form-urlencoded", 4000, null, null, null, null);
                    if (string.IsNullOrEmpty(retStr))
                    {
                        return;
                    }
                    var xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(retStr);

                    // Here a missing root or timestamp attribute does not count as a match, so
                    // such a download is saved. Only a present, equal timestamp skips the write.
                    var root = xmlDoc.SelectSingleNode("/hosts");
                    if (root != null)
                    {
                        var timestamp = root.Attributes["timestamp"];
                        if (timestamp != null && dnsTestTime == timestamp.Value)
                        {
                            return;
                        }
                    }
                    xmlDoc.Save(datacenter_xml);
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogWarn("更新DNSTest.xml异常：" + ex.ToString());
                }
            });
        }
        #endregion

        //单例
        public static DnsTestManager Instance = new DnsTestManager();

    }
}
