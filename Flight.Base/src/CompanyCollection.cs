using System.Collections.Generic;

namespace Flight.Base
{
    /// <summary>
    /// Static registry of broker firms. Companies is shared by every caller and may be null until
    /// something assigns it.
    /// </summary>
    public class CompanyCollection
    {
        public const string MoNiId = "MoNiSDK";
        public const string MoNiContestId = "MoNiContest";

        public const string SimNowId = "SNqh";
        public const string XJYId = "XJYqh";

        private static List<ICompany> companies;

        public static List<ICompany> Companies
        {
            get { return companies; }
            set { companies = value; }
        }

        /// <summary>
        /// Finds the counter an account points at: first the company by CompanyID, then the counter
        /// by CounterID. Returns null if the registry or account is null, or if either ID has no
        /// match.
        /// </summary>
        public static Counter GetCounter(BrokerAccount account)
        {
            if (Companies == null || account == null)
            {
                return null;
            }
            ICompany company = Companies.Find(a => a.CompanyID == account.CompanyID);
            if (company != null && company.CounterList != null)
            {
                return company.CounterList.Find(a => a.CounterID == account.CounterID);
            }
            return null;
        }

        /// <summary>
        /// The company an account belongs to, by CompanyID; null if the registry or account is null
        /// or the ID has no match.
        /// </summary>
        public static ICompany GetCompany(BrokerAccount account)
        {
            if (Companies == null || account == null)
            {
                return null;
            }
            return Companies.Find(a => a.CompanyID == account.CompanyID);
        }

        /// <summary>
        /// "counter name-account id", or the account id alone when its counter is not known.
        /// </summary>
        public static string GetBrokerAccountName(BrokerAccount brokerAccount)
        {
            var counter = GetCounter(brokerAccount);
            return counter != null ? counter.CounterName + "-" + brokerAccount.AccountID : brokerAccount.AccountID;
        }

        /// <summary>
        /// A stock account trades on a stock counter.
        /// </summary>
        public static bool IsStockAccount(BrokerAccount account)
        {
            return IsStockCounter(GetCounter(account));
        }

        /// <summary>
        /// A stock counter: the Shanghai/Shenzhen stock counters.
        /// </summary>
        public static bool IsStockCounter(Counter counter)
        {
            var type = counter?.CounterType;
            return type == CounterType.沪深股票柜台 || type == CounterType.HXStock || type == CounterType.XTP;
        }

        /// <summary>
        /// A stock-option account trades on a stock-option counter.
        /// </summary>
        public static bool IsStockOptionAccount(BrokerAccount account)
        {
            return IsStockOptionCounter(GetCounter(account));
        }

        /// <summary>
        /// A stock-option counter.
        /// </summary>
        public static bool IsStockOptionCounter(Counter counter)
        {
            var type = counter?.CounterType;
            return type == CounterType.证券期权柜台 || type == CounterType.个股期权 || type == CounterType.个股期权1
                || type == CounterType.StockOption || type == CounterType.LTS;
        }

        /// <summary>
        /// A stock-option or stock account reads the stock-option settings.
        /// </summary>
        public static bool IsStockOptionOrStockAccount(BrokerAccount account)
        {
            return IsStockOptionAccount(account) || IsStockAccount(account);
        }

        /// <summary>
        /// A futures account is one whose counter is known and is neither a stock nor a
        /// stock-option counter.
        /// </summary>
        public static bool IsFutureAccount(BrokerAccount account)
        {
            return GetCounter(account) != null && !IsStockAccount(account) && !IsStockOptionAccount(account);
        }

        /// <summary>
        /// A null account is never treated as simulated.
        /// </summary>
        public static bool IsMoNi(BrokerAccount account)
        {
            if (account == null)
            {
                return false;
            }
            return IsMoNi(account.CompanyID);
        }

        /// <summary>
        /// Only the two simulated IDs count. SimNowId and XJYId are not matched here.
        /// </summary>
        public static bool IsMoNi(string companyID)
        {
            if (companyID == MoNiId || companyID == MoNiContestId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the account is on the simulation counter proper (MoNiId), whose own account
        /// settings the general page offers; the contest's accounts are not.
        /// </summary>
        public static bool IsOnlyMoni(BrokerAccount account) => account != null && account.CompanyID == MoNiId;
    }
}
