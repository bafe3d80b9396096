/*
 * Keeps a single setting, fuquan_state, in an XML file as the value attribute of an item element
 * under /privotec/config_flag. Load starts from a new RightConfigModel and copies the attribute in
 * when it is present and non-empty. Save loads the existing document when it can, so other content
 * is preserved, and creates the root, config_flag and item nodes as needed. It writes the value,
 * using "1,0" when fuquan_state is null, and saves the whole document back. Errors in both Load
 * and Save are logged and swallowed.
 */
using Flight.Base;
using Privotec.Util;
using System;
using System.IO;
using System.Xml;

namespace Jalsavan.Sdk
{
    public class RightConfigPersister : IConfigPersister
    {
        private readonly string _filePath;

        public Type ConfigType => typeof(RightConfigModel);

        public string FilePath => _filePath;

        public RightConfigPersister(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // Relative paths are joined to the application base directory, the same as the other
            // persisters do.
            _filePath = Path.IsPathRooted(filePath) 
                ? filePath 
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
        }

        public object Load()
        {
            // Created before the try so the catch can return the defaults it holds.
            var config = new RightConfigModel();
            try
            {
                if (!File.Exists(_filePath))
                    return config;

                var doc = new XmlDocument();
                // A malformed file throws here, and Load returns the default model.
                doc.Load(_filePath);

                // Only the single item named fuquan_state under /privotec/config_flag is read; every
                // other setting in the file is ignored.
                var fqNode = doc.SelectSingleNode("/privotec/config_flag/item[@name='fuquan_state']");
                var fqValue = fqNode?.Attributes?["value"];
                // An empty value is treated like an absent one, which leaves the model's default
                // in place.
                if (fqValue != null && !string.IsNullOrEmpty(fqValue.Value))
                {
                    config.fuquan_state = fqValue.Value;
                }

                return config ?? new RightConfigModel();
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "RightConfigPersister.Load", "");
                return config;
            }
        }

        public void Save(object config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            var typedConfig = config as RightConfigModel;
            if (typedConfig == null)
                throw new ArgumentException($"Config must be of type {typeof(RightConfigModel).Name}");

            try
            {
                // 确保目录存在
                var directory = Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var doc = new XmlDocument();
                XmlNode fqNode = null;
                // An unreadable or malformed existing file is replaced by a fresh empty document,
                // so saving discards its other content.
                if (File.Exists(_filePath))
                {
                    try
                    {
                        doc.Load(_filePath);
                        fqNode = doc.SelectSingleNode("/privotec/config_flag/item[@name='fuquan_state']");
                    }
                    catch
                    {
                        doc = new XmlDocument();
                        fqNode = null;
                    }
                }

                // 若节点不存在，则创建
                if (fqNode == null)
                {
                    // 根节点
                    XmlNode privotec = doc.SelectSingleNode("/privotec");
                    // A document whose root is not privotec, or which is empty, is cleared
                    // completely. Only the new privotec tree is then written.
                    if (privotec == null)
                    {
                        // 重置文档
                        doc.RemoveAll();
                        privotec = doc.CreateElement("privotec");
                        doc.AppendChild(privotec);
                    }

                    // An existing config_flag is reused, so its other item elements stay in place.
                    XmlNode flag = privotec.SelectSingleNode("config_flag");
                    if (flag == null)
                    {
                        flag = doc.CreateElement("config_flag");
                        privotec.AppendChild(flag);
                    }

                    XmlElement item = doc.CreateElement("item");
                    XmlAttribute nameAttr = doc.CreateAttribute("name");
                    nameAttr.Value = "fuquan_state";
                    item.Attributes.Append(nameAttr);

                    XmlAttribute valAttr = doc.CreateAttribute("value");
                    // A null setting writes "1,0", which Load will later read back as the stored
                    // value.
                    valAttr.Value = typedConfig.fuquan_state ?? "1,0";
                    item.Attributes.Append(valAttr);

                    flag.AppendChild(item);
                }
                else
                {
                    // 更新已有节点的value属性
                    XmlAttribute valAttr = fqNode.Attributes["value"];
                    if (valAttr == null)
                    {
                        valAttr = doc.CreateAttribute("value");
                        fqNode.Attributes.Append(valAttr);
                    }
                    valAttr.Value = typedConfig.fuquan_state ?? "1,0";
                }

                // Rewrites the whole document, including any nodes outside config_flag that were
                // loaded from the file.
                doc.Save(_filePath);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "RightConfigPersister.Save", "");
            }
        }
    }
}
