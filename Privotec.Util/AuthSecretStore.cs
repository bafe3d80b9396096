using System.Collections.Concurrent;

namespace Privotec.Util
{
    /// <summary>
    /// The counters' authentication secrets (app id and auth code) as the company list gives them,
    /// kept in memory by company and counter, for the trade login that needs them.
    /// </summary>
    public static class AuthSecretStore
    {
        private static readonly ConcurrentDictionary<string, CounterAuthSecret> _secrets = new ConcurrentDictionary<string, CounterAuthSecret>();

        public static void Set(string companyId, int counterId, string appId, string authCode)
        {
            _secrets[companyId + "|" + counterId] = new CounterAuthSecret { AppID = appId, AuthCode = authCode };
        }

        /// <summary>The secret of a counter; null when the company list gave none.</summary>
        public static CounterAuthSecret Get(string companyId, int counterId)
        {
            return _secrets.TryGetValue(companyId + "|" + counterId, out CounterAuthSecret secret) ? secret : null;
        }
    }
}
