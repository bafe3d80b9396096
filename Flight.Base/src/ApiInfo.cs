/*
 * Plain settable holder for one API entry of a counter: an ID, a name, and separate trade, quote,
 * query and display address strings. Counter keeps a list of these in ApiInfos.
 */
namespace Flight.Base
{
    public class ApiInfo
    {
        private int m_ApiID;
        private string m_ApiName;
        private string m_TradeIP;
        private string m_QuoteIP;
        private string m_DisplayIP;
        private bool m_IsFens;

        public int ApiID
        {
            get { return m_ApiID; }
            set { m_ApiID = value; }
        }

        public string ApiName
        {
            get { return m_ApiName; }
            set { m_ApiName = value; }
        }

        /// <summary>
        /// Trade, quote and display addresses are independent strings. Nothing here checks their
        /// format or keeps them consistent with each other.
        /// </summary>
        public string TradeIP
        {
            get { return m_TradeIP; }
            set { m_TradeIP = value; }
        }

        public string QuoteIP
        {
            get { return m_QuoteIP; }
            set { m_QuoteIP = value; }
        }

        /// <summary>Address of the gateway's query service.</summary>
        public string QueryIp { get; set; }

        public string DisplayIP
        {
            get { return m_DisplayIP; }
            set { m_DisplayIP = value; }
        }

        public bool IsFens
        {
            get { return m_IsFens; }
            set { m_IsFens = value; }
        }
    }
}
