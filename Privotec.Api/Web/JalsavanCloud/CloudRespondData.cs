using System.Net;

namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The answer of the cloud storage to a pull or a push: the HTTP status (NotFound when the
    /// account has no copy yet), the version the server holds after the call (0 or less when a
    /// push was refused) and, for a pull, the files.
    /// </summary>
    public class CloudRespondData
    {
        public HttpStatusCode Code { get; set; }

        public long Version { get; set; }

        public List<EntityFile> files { get; set; } = new List<EntityFile>();
    }
}
