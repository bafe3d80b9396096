/*
 * Plain settings for a certificate user: broker, user, PIN, password, certificate host and port,
 * socket, and timeout in milliseconds.
 */
namespace Flight.TradeCore
{
    internal struct SMCertUserConfig
    {
        public string BrokerID;
        public string BrokerName;
        public string UserID;
        public string Pin;
        public string Password;
        public string CertHost;
        public int CertPort;
        public int CertSocket;
        public int TimeoutMs;
    }
}
