/*
 * Pairs a text key with a fallback value; both start as empty strings.
 */
namespace Privotec.Interface
{
    public class TextMapping
    {
        public string text_key { get; set; } = string.Empty;

        public string default_value { get; set; } = string.Empty;

        public TextMapping()
        {
        }

        /// <summary>
        /// The default value comes first and the key second, the reverse of the property order.
        /// </summary>
        public TextMapping(string default_value, string text_key)
        {
            this.default_value = default_value;
            this.text_key = text_key;
        }
    }
}
