/*
 * Keeps a small XML settings file at users\AccountAnalyzeConfig.xml under the application base
 * directory, through one lazily created shared instance. The constructor loads the file, or writes
 * defaults when it is missing or cannot be read. GetValue and SetValue then read and write child
 * elements of the root, and SetValue saves after each write. A failure in either method is logged
 * and the file is rebuilt from defaults, so stored values are lost.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Xml;
using Privotec.Util;

namespace Jalsavan.Sdk
{
    public class AccountAnalyzeConfig
    {
        /// <summary>
        /// Element names used by InitConfig and as the key for GetValue and SetValue. The key goes
        /// to SelectSingleNode, so it is read as an XPath relative to the root.
        /// </summary>
        public const string ROOT = "AccountAnalyzeConfig";
        public const string LUAVERSION = "LuaVersion";
        public const string AGREEMENT = "Agreement";
        public const string MAXREQUESTCOUNT = "MAXREQUESTCOUNT";

        private static AccountAnalyzeConfig _instance;
        private static object _objLock = new object();
        private XmlDocument _xmlDocument;
        private string _configPath;

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from each building one.
        /// </summary>
        public static AccountAnalyzeConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AccountAnalyzeConfig();
                        }
                    }
                }
                return _instance;
            }
        }

        private AccountAnalyzeConfig()
        {
            try
            {
                this._configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\AccountAnalyzeConfig.xml");

                if (!File.Exists(_configPath))
                {
                    InitConfig();
                }
                else
                {
                    this._xmlDocument = new XmlDocument();
                    this._xmlDocument.Load(this._configPath);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "AccountAnalyzeConfig.ctor", "");
                this.InitConfig();
            }
        }

        /// <summary>
        /// Deletes any existing file and builds a document whose root holds LuaVersion -1,
        /// Agreement false and MAXREQUESTCOUNT 300. It then saves and reloads, so _xmlDocument
        /// matches the disk.
        /// </summary>
        private void InitConfig()
        {
            if (File.Exists(_configPath))
            {
                File.Delete(_configPath);
            }
            _xmlDocument = new XmlDocument();
            XmlDeclaration xmldecl = this._xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            this._xmlDocument.AppendChild(xmldecl);
            XmlElement root = this._xmlDocument.CreateElement(ROOT);
            this._xmlDocument.AppendChild(root);
            XmlElement luaversion = this._xmlDocument.CreateElement(LUAVERSION);
            luaversion.InnerText = "-1";
            root.AppendChild(luaversion);
            XmlElement agreement = this._xmlDocument.CreateElement(AGREEMENT);
            agreement.InnerText = "false";
            root.AppendChild(agreement);
            XmlElement maxRequestCount = this._xmlDocument.CreateElement(MAXREQUESTCOUNT);
            maxRequestCount.InnerText = "300";
            root.AppendChild(maxRequestCount);
            this._xmlDocument.Save(this._configPath);
            this._xmlDocument.Load(this._configPath);
        }

        public string GetValue(string key)
        {
            try
            {
                // Returns the element's text, for example "false" for AGREEMENT on a freshly built
                // file, or null when no element matches the key.
                XmlNode node = this._xmlDocument.DocumentElement.SelectSingleNode(key);
                if (node != null)
                {
                    return node.InnerText;
                }
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                InitConfig();
                return null;
            }
        }

        public void SetValue(string key, string value)
        {
            try
            {
                // A key with no matching element makes SelectSingleNode return null and this line
                // throw, which takes the catch path and resets the whole file to its defaults.
                this._xmlDocument.DocumentElement.SelectSingleNode(key).InnerText = value;
                this._xmlDocument.Save(_configPath);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
                InitConfig();
            }
        }
    }
}
