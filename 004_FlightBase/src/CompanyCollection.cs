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

        private static List<ICompany> cs;

        public static List<ICompany> Companies
        {
            get { return cs; }
            set { cs = value; }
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
            if (company != null)
            {
                return company.CounterList.Find(a => a.CounterID == account.CounterID);
            }
            return null;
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
    }
}
