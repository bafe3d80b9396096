/*
 * Keeps per-account settings in TradePersonConfig.xml, under a PersonConfig root with one Account
 * element per account id and one child element per key. The document is loaded once when the
 * instance is built, or started empty if loading returns null. Reads and existence checks use that
 * in-memory copy, and SetValue updates it and writes the whole document back on every call. The
 * file lives in a users folder for the PLUS product type and a config folder otherwise, both under
 * the application base directory.
 */
using Flight.API;
using Privotec.Util;
using System;
using System.IO;
using System.Xml;

namespace Flight.Sdk
{
    /// <summary>
    /// 人员配置情况
    /// </summary>
    public class PersonConfigManage
    {
        /// <summary>
        /// Guards lazy creation of the shared instance; every read of Instance takes this lock, not
        /// just the first.
        /// </summary>
        static object LockObj = new object();
        private static PersonConfigManage _instance = null;
        /// <summary>
        /// 对象实例
        /// </summary>
        public static PersonConfigManage Instance
        {
            get
            {
                lock (LockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new PersonConfigManage();
                    }
                    return _instance;
                }
            }
        }
        XmlDocument XmlDoc;
        XmlNode _rootNode;

        /// <summary>
        /// The constructor is public, so an instance created directly gets its own XmlDocument and
        /// does not see changes made through Instance.
        /// </summary>
        public PersonConfigManage()
        {
            // Loaded from DirPath at construction time; a null result falls back to a new empty
            // document.
            XmlDoc = XmlFileHelper.LoadXmlByPath(DirPath, "TradePersonConfig.xml");
            if (XmlDoc == null)
            {
                XmlDoc = new XmlDocument();
            }
            // Creates the PersonConfig root if the file lacked one; it reaches disk only with the
            // next SetValue.
            _rootNode = XmlDoc.SelectSingleNode("PersonConfig");
            if (_rootNode == null)
            {
                _rootNode = XmlDoc.CreateElement("PersonConfig");
                XmlDoc.AppendChild(_rootNode);
            }
        }

        /// <summary>
        /// Evaluated on each access, so it follows the current ApiController product type.
        /// </summary>
        private string DirPath
        {
            get 
            {
                var path = ApplicationHelper.BaseDirectory;
                if (ApiController.Instance.ProductType == ProductType.PLUS)
                    path = Path.Combine(path, "users");
                else
                    path = Path.Combine(path, "config");
                return path;
            }
        }

        /// <summary>
        /// SetValue saves here, so the target folder is chosen at save time and can differ from the
        /// load folder if the product type has changed since.
        /// </summary>
        private string FullPath { get => Path.Combine(DirPath, "TradePersonConfig.xml"); }

        /// <summary>
        /// 设置节点值
        /// </summary>
        /// <param name="account">登录账号</param>
        /// <param name="key">节点名称</param>
        /// <param name="value">节点值</param>
        public void SetValue(string account, string key, string value)
        {
            // A null, empty or whitespace account or key makes the call a no-op with nothing
            // saved.
            if (string.IsNullOrWhiteSpace(account) || string.IsNullOrWhiteSpace(key))
            {
                return;
            }
            var nodeList = _rootNode.ChildNodes;
            XmlNode personNode = null;
            if (nodeList != null)
            {
                // Scans every Account child without breaking, so when ids are duplicated the last
                // match wins; GetValue follows the same rule.
                foreach (var node in nodeList)
                {
                    if (((XmlNode)node).Name.Equals("Account"))
                    {
                        if ((node as XmlElement).GetAttribute("id").Equals(account))
                        {
                            personNode = (XmlNode)node;
                        }
                    }
                }
            }
            if (personNode == null)
            {
                personNode = XmlDoc.CreateElement("Account");
                (personNode as XmlElement).SetAttribute("id", account);
                _rootNode.AppendChild(personNode);
            }
            // key is evaluated as an XPath expression relative to the account element and later
            // passed to CreateElement, so it must be a valid element name or these calls throw.
            var valueNode = personNode.SelectSingleNode(key);
            if (valueNode ==null)
            {
                valueNode = XmlDoc.CreateElement(key);
                valueNode.InnerText = value;
                personNode.AppendChild(valueNode);
            }
            else
            {
                valueNode.InnerText = value;
            }
            // Rewrites the whole file after each change.
            XmlDoc.Save(FullPath);
        }

        /// <summary>
        /// Matches children by exact Name rather than XPath, unlike SetValue and GetValue. An
        /// unknown account or key returns false.
        /// </summary>
        public bool IsExistNode(string account, string key)
        {
            bool exist = false;
            var nodeList = _rootNode.ChildNodes;
            if (nodeList != null)
            {
                foreach (var parentNode in nodeList)
                {
                    if (((XmlNode)parentNode).Name.Equals("Account"))
                    {
                        if ((parentNode as XmlElement).GetAttribute("id").Equals(account))
                        {
                            var valueNodes = ((XmlNode)parentNode).ChildNodes;
                            foreach (var node in valueNodes)
                            {
                                if (((XmlNode)node).Name.Equals(key))
                                {
                                    exist = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return exist;
        }

        /// <summary>
        /// 获取节点值
        /// </summary>
        /// <param name="account">登录账号</param>
        /// <param name="key">节点名称</param>
        public string GetValue(string account, string key, string defaultValue = "")
        {
            // Lookup mirrors SetValue: the last Account with a matching id, then the first child
            // selected by key.
            var nodeList = _rootNode.ChildNodes;
            XmlNode personNode = null;
            if (nodeList != null)
            {
                foreach (var node in nodeList)
                {
                    if (((XmlNode)node).Name.Equals("Account"))
                    {
                        if ((node as XmlElement).GetAttribute("id").Equals(account))
                        {
                            personNode = (XmlNode)node;
                        }
                    }
                }
            }
            if (personNode == null)
            {
                // A missing account or key returns defaultValue, which is an empty string unless
                // one is given; an existing but empty node also returns an empty string.
                return defaultValue;
            }
            var valueNode = personNode.SelectSingleNode(key);
            if(valueNode==null)
            {
                return defaultValue;
            }
            return valueNode.InnerText;
        }
    }

    /// <summary>
    /// 配置读取节点
    /// </summary>
    public class SettingCompany
    {
        /// <summary>
        /// 交易通道名称
        /// </summary>
        public string CounterName { get; set; }

        /// <summary>
        /// 通道账号编号
        /// </summary>
        public string CompanyID { get; set; }
        /// <summary>
        /// 通道id
        /// </summary>
        public int CounterID { get; set; }
        /// <summary>
        /// 通道接口编号
        /// </summary>
        public int ApiID { get; set; }
    }
}
