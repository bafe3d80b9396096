using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Privotec.Util
{
    /// <summary>
    /// Small XML files kept under a folder: {dirPath}\{name}.xml.
    /// </summary>
    public static class XmlFileHelper
    {
        /// <summary>
        /// Reads {dirPath}\{name}.xml into a T; null when the file is missing or unreadable.
        /// </summary>
        public static T XmlDeserialize<T>(string dirPath, string name) where T : class
        {
            try
            {
                var file = Path.Combine(dirPath, name + ".xml");
                if (!File.Exists(file))
                {
                    return null;
                }
                using (var reader = File.OpenRead(file))
                {
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"XmlDeserialize {dirPath} {name}: {ex}");
                return null;
            }
        }

        /// <summary>
        /// The object as UTF-8 XML text; empty when it cannot be written.
        /// </summary>
        public static string XmlSerialize(object obj)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                    {
                        new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                    }
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"XmlSerialize {obj?.GetType().Name}: {ex}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes the text to {dirPath}\{name}.xml, making the folder when needed.
        /// </summary>
        public static void WriteXml(string dirPath, string name, string xml)
        {
            try
            {
                Directory.CreateDirectory(dirPath);
                File.WriteAllText(Path.Combine(dirPath, name + ".xml"), xml, new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"WriteXml {dirPath} {name}: {ex}");
            }
        }

        /// <summary>
        /// Loads {dirPath}\{fileName} (the name with its extension); null when it is missing or
        /// not XML.
        /// </summary>
        public static XmlDocument LoadXmlByPath(string dirPath, string fileName)
        {
            try
            {
                var file = Path.Combine(dirPath, fileName);
                if (!File.Exists(file))
                {
                    return null;
                }
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(file);
                return doc;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"LoadXmlByPath {dirPath} {fileName}: {ex}");
                return null;
            }
        }
    }
}
