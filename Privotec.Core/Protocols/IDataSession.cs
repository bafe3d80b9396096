using System.Net;

namespace Privotec.Core.Protocols
{
    /// <summary>A connection of the data centre to one group of quote servers.</summary>
    public interface IDataSession
    {
        /// <summary>The service tags of the server group, joined by ','.</summary>
        string Tags { get; }

        /// <summary>The server the session is logged in to; null while off line.</summary>
        IPEndPoint ConnectedEndPoint { get; }

        /// <summary>The subscriptions the session holds, pushed to while it is on line.</summary>
        List<DataPushJob> GetAllPushjobs();
    }
}
