/*
 * Groups Content-Type strings for outgoing requests, covering URL-encoded and multipart forms,
 * JSON and XML.
 */
namespace Privotec.Util
{
    /// <summary>
    /// Content-Type values passed to HttpWebRequest.ContentType.
    /// </summary>
    public class HttpContentType
    {
        public const string URLENCODED = "application/x-www-form-urlencoded";
        public const string FORMDATA = "multipart/form-data";
        public const string JSON = "application/json";
        /// <summary>
        /// Despite its name, TEXT holds the XML media type.
        /// </summary>
        public const string TEXT = "text/xml";
    }
}
