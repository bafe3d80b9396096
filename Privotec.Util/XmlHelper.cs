/*
 * Forwards each call unchanged to the XmlFileHelper method of the same name, so its results, its
 * null and empty returns, and its error logging are exactly those of that class.
 */
namespace Privotec.Util
{
    /// <summary>
    /// The XmlFileHelper calls under the name some callers use.
    /// </summary>
    public static class XmlHelper
    {
        public static T XmlDeserialize<T>(string dirPath, string name) where T : class
        {
            return XmlFileHelper.XmlDeserialize<T>(dirPath, name);
        }

        public static string XmlSerialize(object obj)
        {
            return XmlFileHelper.XmlSerialize(obj);
        }

        public static void WriteXml(string dirPath, string name, string xml)
        {
            XmlFileHelper.WriteXml(dirPath, name, xml);
        }
    }
}
