using System.Net;

namespace Privotec.Core.Proxy
{
    /// <summary>
    /// The proxy the client's connections go through (none: direct). HttpGlobalProxy makes it the
    /// process's default for web requests.
    /// </summary>
    public class ProxyProvider
    {
        public static ProxyProvider Current { get; set; } = new ProxyProvider(null, string.Empty, string.Empty);

        public Uri Address { get; }

        private readonly string _user;

        private readonly string _password;

        public ProxyProvider(Uri address, string user, string password)
        {
            Address = address;
            _user = user;
            _password = password;
        }

        public void HttpGlobalProxy()
        {
            if (Address == null)
            {
                WebRequest.DefaultWebProxy = null;
                return;
            }
            var proxy = new WebProxy(Address);
            if (!string.IsNullOrEmpty(_user))
                proxy.Credentials = new NetworkCredential(_user, _password);
            WebRequest.DefaultWebProxy = proxy;
        }
    }
}
