/*
 * Models a broker login identified by company, counter and account, which can be built from a
 * pipe-separated key and compares by those three values through Equals, GetHashCode and the == and
 * != operators. String fields start as empty rather than null, and CounterID and ApiID start at 0,
 * so a login built with the parameterless constructor is usable before any property is set.
 */
using System;
using ProtoBuf;

namespace Flight.Base
{
    /// <summary>
    /// Two logins are the same when CompanyID, CounterID and AccountID match. Password, PIN and
    /// ApiID play no part in equality or hashing. All public properties cross processes inside
    /// the protobuf contracts that carry an account.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class BrokerAccount
    {
        private string _CompanyID = string.Empty;
        public string CompanyID { get { return _CompanyID; } set { _CompanyID = value; } }
        private int _CounterID;
        public int CounterID { get { return _CounterID; } set { _CounterID = value; } }
        private string _AccountID = string.Empty;
        public string AccountID { get { return _AccountID; } set { _AccountID = value; } }
        private string _Password = string.Empty;
        public string Password { get { return _Password; } set { _Password = value; } }
        private string _PIN = string.Empty;
        /// <summary>
        /// 交易密码
        /// </summary>
        public string PIN { get { return _PIN; } set { _PIN = value; } }

        private int _ApiID = 0;
        public int ApiID { get { return _ApiID; } set { _ApiID = value; } }

        public BrokerAccount()
        {
        }

        public BrokerAccount(string uniqueAccountID)
        {
            if (string.IsNullOrWhiteSpace(uniqueAccountID))
            {
                return;
            }
            // Expects AccountID|CompanyID|CounterID in that order; for example "A1|C9|7" gives
            // AccountID A1, CompanyID C9 and CounterID 7. Any other part count leaves every field
            // at its default.
            string[] parts = uniqueAccountID.Split(new char[] { '|' });
            if (parts.Length == 3)
            {
                this.AccountID = parts[0];
                this.CompanyID = parts[1];
                int counterID;
                // A non-numeric third part, as in "A1|C9|x", keeps CounterID at 0 while AccountID
                // and CompanyID are still set.
                if (int.TryParse(parts[2], out counterID))
                    this.CounterID = counterID;
            }
        }

        public BrokerAccount(string companyID, int counterID, string accountID)
        {
            this.CompanyID = companyID;
            this.CounterID = counterID;
            this.AccountID = accountID;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            BrokerAccount acc = obj as BrokerAccount;
            if (acc == null)
            {
                return false;
            }
            else
            {
                return this.CompanyID == acc.CompanyID && this.CounterID == acc.CounterID
                    && this.AccountID == acc.AccountID;
            }
        }

        public override int GetHashCode()
        {
            // Sums the same three values that Equals compares, so equal logins get equal hashes;
            // in the default unchecked context the sum wraps on overflow instead of throwing.
            return CompanyID.GetHashCode() + CounterID + AccountID.GetHashCode();
        }

        public static bool operator == (BrokerAccount lhs, BrokerAccount rhs)
        {
            // Handles the same instance and two nulls before any member is read.
            if (ReferenceEquals(lhs, rhs))
                return true;

            // If one is null, but not both, return false.
            if (((object)lhs == null) || ((object)rhs == null))
            {
                return false;
            }

            return lhs.CompanyID == rhs.CompanyID && lhs.CounterID == rhs.CounterID
                    && lhs.AccountID == rhs.AccountID;
        }

        public static bool operator !=(BrokerAccount lhs, BrokerAccount rhs)
        {
            return !(lhs == rhs);
        }

        public override string ToString()
        {
            return AccountID.ToString();
        }

        public string GetUniqueAccountID()
        {
            // A missing AccountID returns an empty key even when CompanyID and CounterID are set.
            if (string.IsNullOrEmpty(AccountID))
                return string.Empty;

            // The format string comes from RuntimeHelper.C() and receives AccountID, CompanyID and
            // CounterID as arguments 0, 1 and 2, the same order the string constructor reads its
            // parts.
            return string.Format(RuntimeHelper.C(), AccountID, CompanyID, CounterID);
        }
    }
}
