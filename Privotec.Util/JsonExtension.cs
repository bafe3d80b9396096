using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Privotec.Util
{
    public static class JsonExtension
    {
        /// <summary><see cref="JsonHelper.DeserializeObjectByString{T}"/> on the text.</summary>
        public static T DeserializeObjectByString<T>(this string json) => JsonHelper.DeserializeObjectByString<T>(json);

        /// <summary><see cref="JsonHelper.SerializeObjectByModel"/> of the object.</summary>
        public static string SerializeObjectByModel(this object model) => JsonHelper.SerializeObjectByModel(model);

        /// <summary>
        /// The JSON text as the XML of DataContractJsonSerializer: the root is &lt;root&gt;, each
        /// property an element of its name, each array element an &lt;item&gt;, so
        /// Element("code").Value reads a property and Elements() walks an array. Throws on text
        /// that is no JSON.
        /// </summary>
        public static XElement JsonToXElement(this string json)
        {
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
            {
                return XElement.Load(reader);
            }
        }
    }
}
