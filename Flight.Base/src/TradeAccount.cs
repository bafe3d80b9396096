/*
 * Holds one trading account's settings: the broker login, the order it is listed in, when it was
 * added, its user and group, whether it is available, and its order sizing. The properties are
 * plain get/set over fields. Several fields start with non-default values, so a fresh instance is
 * already usable. DeepCopy rebuilds the BrokerAccount so that the copy can be changed without
 * affecting the original.
 */
namespace Flight.Base
{
    using System;

    public class TradeAccount
    {
        private BrokerAccount brokerAccount;
        private int sequence;
        private DateTime addTime;
        /// <summary>
        /// userName and groupId start as empty strings rather than null, so a fresh account can be
        /// compared or joined as text without a null check. A caller can still set either one to
        /// null.
        /// </summary>
        private string userName = string.Empty;
        private string groupId = string.Empty;
        /// <summary>
        /// A new account counts as available until a caller turns it off.
        /// </summary>
        private bool isAvailable = true;
        /// <summary>
        /// Order sizing starts at a multiple of 1 and a share of 1, so a fresh account leaves order
        /// size as it is until these are changed. Neither setter rejects zero or negative values.
        /// </summary>
        private decimal orderMultiple = decimal.One;
        private int orderShare = 1;

        public BrokerAccount BrokerAccount
        {
            get
            {
                return this.brokerAccount;
            }
            set
            {
                this.brokerAccount = value;
            }
        }

        public DateTime AddTime
        {
            get
            {
                return this.addTime;
            }
            set
            {
                this.addTime = value;
            }
        }

        /// <summary>
        /// Copies each setting and the BrokerAccount (the account managers encrypt the copy's
        /// password to save it); new fields must be added here too.
        /// </summary>
        public TradeAccount DeepCopy()
        {
            // A null BrokerAccount stays null. Otherwise a new one is built from CompanyID,
            // CounterID and AccountID, and then only Password, PIN and ApiID are set on it. Any
            // other BrokerAccount member takes whatever the constructor gives it, not the source's
            // value.
            return new TradeAccount { 
                AddTime = this.AddTime, 
                BrokerAccount = this.BrokerAccount == null ? null : new BrokerAccount(BrokerAccount.CompanyID, BrokerAccount.CounterID, BrokerAccount.AccountID) { Password = BrokerAccount.Password, PIN = BrokerAccount.PIN, ApiID = BrokerAccount.ApiID }, 
                GroupID = this.GroupID, 
                IsAvailable = this.IsAvailable, 
                OrderShare = this.OrderShare, 
                OrderMultiple = this.OrderMultiple, 
                Sequence = this.Sequence, 
                UserName = this.UserName
            };
        }

        public string GroupID
        {
            get
            {
                return this.groupId;
            }
            set
            {
                this.groupId = value;
            }
        }

        public bool IsAvailable
        {
            get
            {
                return this.isAvailable;
            }
            set
            {
                this.isAvailable = value;
            }
        }

        public decimal OrderMultiple
        {
            get
            {
                return this.orderMultiple;
            }
            set
            {
                this.orderMultiple = value;
            }
        }

        public int OrderShare
        {
            get
            {
                return this.orderShare;
            }
            set
            {
                this.orderShare = value;
            }
        }

        public int Sequence
        {
            get
            {
                return this.sequence;
            }
            set
            {
                this.sequence = value;
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
            }
        }
    }
}
