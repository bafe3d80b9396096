/*
 * Describes one broker counter: its ID, name and CounterType, broker credentials and files,
 * outward IDs, API endpoints, and a CounterEx with further connection settings. CompanyCollection
 * finds a counter in a company's CounterList by CounterID, and classifies accounts as stock,
 * stock-option or futures by CounterType.
 */
using System.Collections.Generic;

namespace Flight.Base
{
    public class Counter
    {
        private int m_CounterID;
        private string m_CounterName;
        private CounterType m_CounterType;
        private string m_BrokerID;
        private string m_AuthCode;
        private List<ApiInfo> m_ApiInfos;
        private string m_AuthFile;
        private string m_CertFile;
        private string m_OutCompanyID;
        private string m_OutCounterID;
        private string m_EntrustWay;
        private CounterEx m_Extension;

        /// <summary>
        /// CompanyCollection.GetCounter matches this against BrokerAccount.CounterID and takes the
        /// first match in the company's list. If one company has duplicate IDs, the later entries
        /// are never found.
        /// </summary>
        public int CounterID
        {
            get { return m_CounterID; }
            set { m_CounterID = value; }
        }

        public string CounterName
        {
            get { return m_CounterName; }
            set { m_CounterName = value; }
        }

        /// <summary>
        /// CounterType decides the account kind in CompanyCollection. The stock and stock-option
        /// types are listed there, and any other type on a known counter counts as futures.
        /// </summary>
        public CounterType CounterType
        {
            get { return m_CounterType; }
            set { m_CounterType = value; }
        }

        public string BrokerID
        {
            get { return m_BrokerID; }
            set { m_BrokerID = value; }
        }

        public string AuthCode
        {
            get { return m_AuthCode; }
            set { m_AuthCode = value; }
        }

        /// <summary>
        /// Starts null until assigned, since nothing here creates the list, so readers must check
        /// for null before iterating.
        /// </summary>
        public List<ApiInfo> ApiInfos
        {
            get { return m_ApiInfos; }
            set { m_ApiInfos = value; }
        }

        public string AuthFile
        {
            get { return m_AuthFile; }
            set { m_AuthFile = value; }
        }

        public string CertFile
        {
            get { return m_CertFile; }
            set { m_CertFile = value; }
        }

        public string OutCompanyID
        {
            get { return m_OutCompanyID; }
            set { m_OutCompanyID = value; }
        }

        public string OutCounterID
        {
            get { return m_OutCounterID; }
            set { m_OutCounterID = value; }
        }

        public string EntrustWay
        {
            get { return m_EntrustWay; }
            set { m_EntrustWay = value; }
        }

        /// <summary>
        /// Starts null, so a CounterEx must be assigned before its settings are read.
        /// </summary>
        public CounterEx Extension
        {
            get { return m_Extension; }
            set { m_Extension = value; }
        }
    }
}
