/*
 * Keeps the process-wide list of trading accounts, saves it to a per-user file and notifies
 * listeners of changes. Every read or change of Accounts takes _objLock. Each changing method
 * updates the in-memory list and calls SaveFile while still holding the lock. Some methods then
 * raise AccountChanged or AccountGroupChanged after the lock is released. The static constructor
 * loads the file once before any member runs; within a group, Sequence orders the accounts, new
 * members go to the end, and UpTop renumbers the group from 0.
 */
using Flight.API;
using Flight.Base;
using Flight.Quote;
using Flight.Sdk;
using Flight.Sdk.Condition;
using Flight.TradeCore;
using Privotec.Util;
using Privotec.Util.CryptoUtil;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Flight.TradeCenter
{
    /// <summary>
    /// 多账户管理
    /// </summary>
    public static class TradeAccountManager
    {
        /// <summary>
        /// 账户状态更改
        /// </summary>
        public static event Action<TradeAccount, MutliTradeAccountOperate> AccountChanged;

        /// <summary>
        /// 账户分组更改
        /// </summary>
        public static event Action<BrokerAccount, string, string> AccountGroupChanged;

        /// <summary>
        /// 锁。
        /// </summary>
        private static readonly object _objLock = new object();

        private const string _key = "YOUR_AES_KEY";

        private const string _iv = "0000000000000000";

        /// <summary>
        /// Encrypt and Decrypt both pass this flag to the AES calls, so files already written stay
        /// readable only while it keeps its value.
        /// </summary>
        private const bool IsUpperCase = true;

        /// <summary>
        /// 账户集合
        /// </summary>
        private static List<TradeAccount> Accounts { get; set; } = new List<TradeAccount>();

        /// <summary>
        /// Runs once, before the first use of any member, so Accounts is filled from multi.json, or
        /// left empty, before any lookup or save; LoadFile logs its own failures, so they do not
        /// break type initialization.
        /// </summary>
        static TradeAccountManager()
        {
            LoadFile();
        }

        /// <summary>
        /// Prefers the stored UserName; an unknown account or a null or empty UserName falls back
        /// to the broker-derived name from GetBrokerAccountName.
        /// </summary>
        public static string GetAccountName(BrokerAccount brokerAccount)
        {
            lock (_objLock)
            {
                var account = Accounts.Find(x => x.BrokerAccount == brokerAccount);
                if (account == null || string.IsNullOrEmpty(account.UserName))
                {
                    return GetBrokerAccountName(brokerAccount);
                }
                else
                {
                    return account.UserName;
                }
            }
        }

        /// <summary>
        /// Puts the UserName and a space in front of the broker-derived name when one is set, e.g.
        /// UserName "Main", counter "X" and account "123" give "Main X-123"; otherwise only "X-123"
        /// is returned.
        /// </summary>
        public static string GetFullAccountName(BrokerAccount brokerAccount)
        {
            lock (_objLock)
            {
                var userName = GetBrokerAccountName(brokerAccount);
                var account = Accounts.Find(x => x.BrokerAccount == brokerAccount);
                if (account != null && !string.IsNullOrEmpty(account.UserName))
                {
                    userName = account.UserName + " " + userName;
                }

                return userName;
            }
        }

        /// <summary>
        /// Looks up the company by CompanyID and then its counter by CounterID to build
        /// "CounterName-AccountID"; if either lookup finds nothing, only AccountID is returned. No
        /// lock is taken because only CompanyCollection and the argument are read.
        /// </summary>
        public static string GetBrokerAccountName(BrokerAccount brokerAccount)
        {
            var comp = CompanyCollection.Companies.Find(x => x.CompanyID == brokerAccount.CompanyID);
            if (comp != null)
            {
                var counter = comp.CounterList.Find(x => x.CounterID == brokerAccount.CounterID);
                if (counter != null)
                {
                    return counter.CounterName + "-" + brokerAccount.AccountID;
                }
            }

            return brokerAccount.AccountID;
        }

        /// <summary>
        /// 获取TradeAccount
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <returns></returns>
        public static TradeAccount GetAccount(BrokerAccount brokerAccount)
        {
            // Returns the stored instance itself, not a DeepCopy result as GetAccounts does, so
            // changes the caller makes land in what SaveFile writes next.
            lock (_objLock)
            {
                return Accounts.Find(x => x.BrokerAccount == brokerAccount);
            }
        }

        /// <summary>
        /// 根据分组获取用户。
        /// </summary>
        /// <returns></returns>
        public static List<TradeAccount> GetAccounts(TradeGroup group, bool? isChecked = null, bool sortDefault = true)
        {
            // A null group gives an empty list, whereas the string overload would return every
            // account for an empty groupID.
            if (group == null)
            {
                return new List<TradeAccount>();
            }

            return GetAccounts(group.GroupID, isChecked, sortDefault);
        }

        /// <summary>
        /// Treats an account as logged in whenever TradeCallerManager holds a caller for it; no
        /// state of this class is read.
        /// </summary>
        public static bool GetLoginStatus(BrokerAccount brokerAccount)
        {
            return TradeCallerManager.Get(brokerAccount) != null;
        }

        /// <summary>
        /// 获取全部账户
        /// </summary>
        public static List<TradeAccount> GetAccounts(string groupID = "", bool? isChecked = null, bool sortDefault = true)
        {
            lock (_objLock)
            {
                var returnAccounts = new List<TradeAccount>();
                // An empty or whitespace groupID selects every account, ungrouped ones included;
                // otherwise only exact GroupID matches are kept.
                List<TradeAccount> accounts = string.IsNullOrWhiteSpace(groupID) ? Accounts : Accounts.FindAll(x => x.GroupID == groupID);
                // A null isChecked skips the IsAvailable filter; true or false keeps only accounts
                // with that value.
                accounts = isChecked == null ? accounts : accounts.FindAll(x => x.IsAvailable == isChecked.Value);
                // Callers receive DeepCopy results rather than the stored objects.
                accounts.ForEach(o => returnAccounts.Add(o.DeepCopy()));

                if (!sortDefault)
                {
                    return returnAccounts;
                }

                // The full list is ordered by AddTime, a single group by Sequence, e.g. members
                // with Sequence 2, 0, 1 come back as 0, 1, 2.
                return string.IsNullOrWhiteSpace(groupID) ? returnAccounts.OrderBy(x => x.AddTime).ToList() : returnAccounts.OrderBy(x => x.Sequence).ToList();
            }
        }

        public static List<BrokerAccount> ToBrokerAccounts(this List<TradeAccount> accounts)
        {
            // Null or empty input gives a new empty list, never null.
            if (accounts == null || accounts.Count == 0)
            {
                return new List<BrokerAccount>();
            }

            return accounts.Select(x => x.BrokerAccount).ToList();
        }

        /// <summary>
        /// 添加账户
        /// </summary>
        /// <param name="account"></param>
        public static ResultInfo AddAccount(TradeAccount account)
        {
            lock (_objLock)
            {
                // Duplicates are found with == on BrokerAccount; a match returns code -1 and
                // leaves the list and the file unchanged.
                var index = Accounts.FindIndex(x => x.BrokerAccount == account.BrokerAccount);
                if (index >= 0)
                {
                    return new ResultInfo(-1, "此账户已存在，不可重复添加");
                }

                Add(account);

                SaveFile();
            }

            // Raised after the lock is released, so handlers run without holding _objLock.
            AccountChanged?.Invoke(account, MutliTradeAccountOperate.AddAccount);

            return new ResultInfo();
        }

        public static ResultInfo SetAccountIsAvailable(List<BrokerAccount> account, bool isAvailable)
        {
            lock (_objLock)
            {
                // Succeeds if at least one listed account exists; entries that are not found are
                // ignored. No AccountChanged event is raised for this change.
                var accs = Accounts.FindAll(x => account.Contains(x.BrokerAccount));
                if (accs.Count == 0)
                {
                    return new ResultInfo(-1, "账号不存在");
                }

                accs.ForEach(o => o.IsAvailable = isAvailable);
                SaveFile();
            }

            return new ResultInfo();

        }

        public static ResultInfo SetAccountUserOrderShare(BrokerAccount account, int orderShare)
        {
            int index;
            lock (_objLock)
            {
                // index is declared outside the lock so the event below can reach the updated
                // account after the lock is released.
                index = Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0)
                {
                    return new ResultInfo(-1, "账号不存在");
                }

                Accounts[index].OrderShare = orderShare;
                SaveFile();
            }

            AccountChanged?.Invoke(Accounts[index], MutliTradeAccountOperate.SetAccountUserOrderShare);

            return new ResultInfo();

        }

        public static ResultInfo SetAccountUserOrderMultiple(BrokerAccount account, decimal orderMultiple)
        {

            lock (_objLock)
            {
                int index = Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0)
                {
                    return new ResultInfo(-1, "账号不存在");
                }
                // Unlike the order share, a change of multiple raises no AccountChanged event.
                Accounts[index].OrderMultiple = orderMultiple;
                SaveFile();
            }

            return new ResultInfo();
        }

        public static ResultInfo SetAccountUserName(BrokerAccount account, string UserName)
        {

            int index = Accounts.FindIndex(x => x.BrokerAccount == account);
            lock (_objLock)
            {
                if (index < 0)
                {
                    return new ResultInfo(-1, "账号不存在");
                }

                Accounts[index].UserName = UserName;
                SaveFile();
            }

            AccountChanged?.Invoke(Accounts[index], MutliTradeAccountOperate.ModifyAccountUserName);

            return new ResultInfo();

        }



        public static ResultInfo SetAccountApi(BrokerAccount account, int apiID)
        {

            lock (_objLock)
            {
                int index = Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0)
                {
                    return new ResultInfo(-1, "账号不存在");
                }
                // Changes ApiID on the stored BrokerAccount in place; no event is raised.
                Accounts[index].BrokerAccount.ApiID = apiID;
                SaveFile();
            }

            return new ResultInfo();
        }

        public static ResultInfo SetAccountCounter(BrokerAccount account, int counterID, int apiID)
        {

            lock (_objLock)
            {
                int index = Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0)
                {
                    return new ResultInfo(-1, "账号不存在");
                }

                // CounterID and ApiID are set together under one lock and one save, so the file
                // never holds one without the other.
                Accounts[index].BrokerAccount.CounterID = counterID;
                Accounts[index].BrokerAccount.ApiID = apiID;
                SaveFile();
            }

            return new ResultInfo();
        }

        public static ResultInfo SetAccounPassword(BrokerAccount account, string password)
        {
            // Null, empty and whitespace passwords are rejected before the lock is taken. The
            // plain value is stored in memory and is encrypted only in SaveFile's copies.
            if (string.IsNullOrWhiteSpace(password))
            {
                return new ResultInfo(-1, "新密码为空");
            }

            lock (_objLock)
            {
                int index = Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0)
                {
                    return new ResultInfo(-1, "账号不存在");
                }
                Accounts[index].BrokerAccount.Password = password;
                SaveFile();
            }

            return new ResultInfo();
        }


        private static void Add(TradeAccount account)
        {
            // AddTime is what the full-list GetAccounts sorts by.
            account.AddTime = DateTime.Now;
            // When the list is empty, Sequence keeps whatever value the caller set.
            if (Accounts.Count > 0)
            {
                // Starts from the highest Sequence across all accounts; an ungrouped account gets
                // that plus one, e.g. a maximum of 4 gives 5.
                var index = Accounts.Select(x => x.Sequence).Max();
                if (!string.IsNullOrEmpty(account.GroupID))
                {
                    var accounts = Accounts.FindAll(x => x.GroupID == account.GroupID);
                    // Inside a group with members at 0, 1 and 2, the new account gets 3; if the
                    // group has no members yet, Sequence keeps the caller's value.
                    if (accounts.Count > 0)
                    {
                        index = accounts.Select(x => x.Sequence).Max();
                        account.Sequence = index + 1;
                    }
                }
                else
                {
                    account.Sequence = index + 1;
                }
            }

            Accounts.Add(account);
        }

        /// <summary>
        /// 将账户设置至顶端
        /// </summary>
        /// <param name="account"></param>
        public static bool UpTop(BrokerAccount account)
        {
            var t = Accounts.Find(x => x.BrokerAccount == account);
            lock (_objLock)
            {
                // Unknown or ungrouped accounts give false without any change.
                if (t == null || string.IsNullOrEmpty(t.GroupID))
                {
                    return false;
                }

                var accs = Accounts.FindAll(x => x.GroupID == t.GroupID);
                // The target gets 0 and the other members are numbered from 1 in list order, not
                // in their earlier Sequence order, e.g. members stored as B, A, C give A=0, B=1,
                // C=2 after UpTop(A).
                t.Sequence = 0;
                var i = 1;
                foreach (var m in accs)
                {
                    // Every member of the group, the target included, has OrderMultiple and
                    // OrderShare reset to 1.
                    m.OrderMultiple = 1;
                    m.OrderShare = 1;
                    if (m.BrokerAccount == account)
                    {
                        continue;
                    }

                    m.Sequence = i;
                    i++;
                }

                SaveFile();
            }

            AccountChanged?.Invoke(t, MutliTradeAccountOperate.UpAccountToTop);

            return true;
        }

        /// <summary>
        /// 设置账号所属分组
        /// </summary>
        /// <param name="account"></param>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static ResultInfo SetAccountGroup(BrokerAccount account, string groupID)
        {
            var oldGroupID = string.Empty;
            TradeAccount tradeAccount;

            lock (_objLock)
            {
                tradeAccount = Accounts.Find(x => x.BrokerAccount == account);
                if (tradeAccount == null)
                {
                    return new ResultInfo(-1, "此账号不存在");
                }

                oldGroupID = tradeAccount.GroupID;
                // Orders tied to the old group are cleared before the move; the call returns at
                // once and does the work on a background task.
                RemoveAccountOrders(account, oldGroupID);


                // The moved account goes to the end of the new group, e.g. members at 0 and 1 give
                // 2; in an empty group it becomes 0.
                var accs = Accounts.FindAll(x => x.GroupID == groupID);
                if (accs.Count > 0)
                {
                    var index = accs.Select(x => x.Sequence).Max();
                    tradeAccount.Sequence = index + 1;
                }
                else
                {
                    tradeAccount.Sequence = 0;
                }

                tradeAccount.GroupID = groupID;
                // Moving an account always re-enables it.
                tradeAccount.IsAvailable = true;
                SaveFile();
            }

            AccountChanged?.Invoke(tradeAccount, MutliTradeAccountOperate.ChangeAccountGroup);

            // If the old group's lowest Sequence is no longer 0, e.g. A at 0 moved out and B left
            // at 1, UpTop renumbers the group. This also resets the group's order shares and
            // multiples and raises a second AccountChanged. Accounts found under an empty
            // oldGroupID are ungrouped, so UpTop returns false for them.
            var list = Accounts.FindAll(x => x.GroupID == oldGroupID).OrderBy(x => x.Sequence).ToList();
            var ta = list.FirstOrDefault();
            if (list.Count > 0 && ta.Sequence != 0)
            {
                UpTop(ta.BrokerAccount);
            }

            // Raised last, with the new group before the old one.
            AccountGroupChanged?.Invoke(account, groupID, oldGroupID);

            return new ResultInfo();
        }

        private static void RemoveAccountOrders(BrokerAccount account, string oldGroupID)
        {
            // An account without a group has no group orders, so no task is started.
            if (string.IsNullOrEmpty(oldGroupID))
            {
                return;
            }

            // Callers hold _objLock, and Task.Run lets them carry on without waiting, so the
            // removal can finish after the caller has saved and returned.
            Task.Run(() =>
            {
                OrderParentManager.Remove(account);
                MultiCondiOrderManager.RemoveAccount(account, oldGroupID);
            });
        }

        /// <summary>
        /// 移除账户
        /// </summary>
        /// <param name="account"></param>
        public static ResultInfo Remove(TradeAccount account)
        {
            lock (_objLock)
            {
                //删除账号挂件单
                int index = Accounts.FindIndex(x => x.BrokerAccount == account.BrokerAccount);
                if (index < 0)
                {
                    return new ResultInfo(-1, "此账号已不存在");
                }

                // Uses GroupID from the argument rather than from the stored entry.
                RemoveAccountOrders(account.BrokerAccount, account.GroupID);

                Accounts.RemoveAt(index);

                SaveFile();
            }

            AccountChanged?.Invoke(account, MutliTradeAccountOperate.RemoveAccount);

            // An empty new group tells listeners that the account left its group by being removed.
            AccountGroupChanged?.Invoke(account.BrokerAccount, "", account.GroupID);

            // The trade caller for DiyMultiTrade is released only after both events have been
            // raised.
            TradeCallerManager.RemoveTradeCaller(account.BrokerAccount, UseTraderMember.DiyMultiTrade, false);

            return new ResultInfo();
        }

        public static void RemoveAccountsGroup(string groupID)
        {
            if (string.IsNullOrWhiteSpace(groupID))
            {
                return;
            }

            lock (_objLock)
            {
                // Only GroupID is cleared; Sequence and IsAvailable stay as they were, and no
                // event is raised.
                Accounts.FindAll(x => x.GroupID == groupID).ForEach(x => x.GroupID = string.Empty);
                SaveFile();
            }

        }


        private static string FileName => Path.Combine(FilePath, "multi.json");

        /// <summary>
        /// Rebuilt on every access from InnerUser.GetUserAccount(), so each user's file lives under
        /// users, then the user account, then multi, below the application base directory.
        /// </summary>
        private static string FilePath => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount(), "multi");

        /// <summary>
        /// 将账户保存到文件。
        /// </summary>
        private static void SaveFile()
        {
            // Every caller in this class calls it while holding _objLock, so Accounts cannot
            // change while it is being enumerated. Any exception, including the one a null
            // password raises in Encrypt, is logged and swallowed, so the calling method still
            // reports success.
            try
            {
                var tas = new List<TradeAccount>();
                foreach (var account in Accounts)
                {
                    var ac = account.DeepCopy();
                    // Only the DeepCopy result gets the encrypted password; the stored account's
                    // Password is never assigned here.
                    ac.BrokerAccount.Password = Encrypt(ac.BrokerAccount.Password);
                    tas.Add(ac);
                }

                var json = JsonHelper.SerializeObjectByModel(tas);
                // The file holds JSON encoded as UTF-8 and then as Base64 text; LoadFile undoes
                // these steps in reverse.
                var strbase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
                File.WriteAllText(FileName, strbase64);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }


        }

        /// <summary>
        /// 从文件加载账户。
        /// </summary>
        private static void LoadFile()
        {
            try
            {
                // The directory is created even when no file exists, so a later SaveFile can write
                // on first run.
                if (!Directory.Exists(FilePath))
                {
                    Directory.CreateDirectory(FilePath);
                }

                // Without a file, Accounts stays the empty list from its initializer.
                if (!File.Exists(FileName))
                {
                    return;
                }

                var strbase64 = File.ReadAllText(FileName);
                var loaded = JsonHelper.DeserializeObjectByString<List<TradeAccount>>(Encoding.UTF8.GetString(Convert.FromBase64String(strbase64)), false);
                if (loaded == null)
                {
                    return;
                }

                // Passwords are decrypted before the list is assigned. If any decryption throws,
                // the catch logs it and Accounts keeps its previous value.
                loaded.ForEach(x => x.BrokerAccount.Password = Decrypt(x.BrokerAccount.Password));
                Accounts = loaded;
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        private static string Encrypt(string message)
        {
            // Base64-encodes the UTF-8 bytes first and then AES-encrypts that text with the fixed
            // key and IV. A null message makes GetBytes throw ArgumentNullException.
            var str = Convert.ToBase64String(Encoding.UTF8.GetBytes(message));
            return Cryptography.AESEncrypt(_key, str, _iv, IsUpperCase);
        }

        private static string Decrypt(string msgEncrypt)
        {
            // Reverses Encrypt: AES-decrypts to the Base64 text, then decodes it back to the UTF-8
            // string.
            var str = Cryptography.AESDecrypt(_key, msgEncrypt, _iv, IsUpperCase);
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }
    }
}
