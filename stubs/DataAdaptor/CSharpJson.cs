// Stands in for the native host's DataAdaptor.CSharpJson: a parsed JSON value, read by key.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace DataAdaptor
{
    public class CSharpJson
    {
        private JToken m_token;

        public CSharpJson()
        {
        }

        public CSharpJson(string sJson)
        {
            Parse(sJson);
        }

        private CSharpJson(JToken token)
        {
            m_token = token;
        }

        public bool Parse(string sJson)
        {
            m_token = null;
            if (string.IsNullOrEmpty(sJson))
            {
                return false;
            }
            try
            {
                m_token = JToken.Parse(sJson);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds every member of a JSON object under its name; false when this value is no object.
        /// </summary>
        public bool GetAllJsonObject(ref Dictionary<string, CSharpJson> mapObject)
        {
            JObject obj = m_token as JObject;
            if (obj == null)
            {
                return false;
            }
            foreach (JProperty property in obj.Properties())
            {
                mapObject[property.Name] = new CSharpJson(property.Value);
            }
            return true;
        }

        /// <summary>
        /// The member's value as text; an empty key reads this value itself. sDefault when absent.
        /// </summary>
        public string GetValue(string sKey, string sDefault)
        {
            JToken token = sKey == "" ? m_token : (m_token as JObject)?[sKey];
            if (token == null || token.Type == JTokenType.Null)
            {
                return sDefault;
            }
            return token is JValue ? (string)token : token.ToString(Formatting.None);
        }
    }
}
