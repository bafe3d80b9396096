/*
 * Keeps the in-memory list of trade accounts, keyed by BrokerAccount, and stores it through
 * AppService.ConfigAccessor as a TradeAccountListModel with each password encrypted. The
 * constructor loads the stored list and subscribes so that later config changes reload it. Most
 * setters look up the account under _objLock, change the stored instance, call SaveFile, and raise
 * AccountChanged or AccountGroupChanged after the lock is released. Accounts in a group are
 * ordered by Sequence. Add places a new account after the last one in its group, UpTop moves a
 * chosen account to the front, and SetAccountGroup moves an account and re-tops the group it left.
 */
using Flight.Base;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using Privotec.Util.CryptoUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// 交易账户管理
    /// </summary>
    public class TradeAccountManager : ITradeAccountService
    {
        /// <summary>
        /// Raised with the affected account and the kind of change, for add, delete, order share,
        /// name, group change and UpTop; multiple, API, counter and password changes raise nothing.
        /// </summary>
        public event Action<TradeAccount, MutliTradeAccountOperate> AccountChanged;
        /// <summary>
        /// Arguments are the account, the new group ID and the old group ID; Remove passes an empty
        /// new group, and SetAccountIsAvailable passes the unchanged group as both.
        /// </summary>
        public event Action<BrokerAccount, string, string> AccountGroupChanged;
        private readonly object _objLock = new object();

        /// <summary>
        /// LoadFile replaces this list as a whole; its entries hold decrypted passwords.
        /// </summary>
        private List<TradeAccount> Accounts { get; set; } = new List<TradeAccount>();

        public TradeAccountManager()
        {
            // Loads first, then subscribes, so the list is filled before any change notification
            // can reload it.
            LoadFile();
            AppService.ConfigAccessor.Subscribe<TradeAccountListModel, TradeAccountListModel>(s => s, OnTradeAccountListChanged);
        }

        private void OnTradeAccountListChanged()
        {
            LoadFile();
        }

        /// <summary>
        /// 获取账户设置昵称，不存在或未设置则获取券商默认账户名称
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <returns></returns>
        public string GetAccountName(BrokerAccount brokerAccount)
        {
            lock (_objLock)
            {
                // Matches with the == operator on BrokerAccount, as every lookup in this class
                // does.
                var account = this.Accounts.Find(x => x.BrokerAccount == brokerAccount);
                if (account == null || string.IsNullOrEmpty(account.UserName))
                {
                    // A missing account and an account with an empty UserName both fall back to
                    // the broker's default account name.
                    return CompanyCollection.GetBrokerAccountName(brokerAccount);
                }
                else
                {
                    return account.UserName;
                }
            }
        }
        /// <summary>
        /// 获取全称（用户名+券商名称）
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <returns></returns>
        public string GetFullAccountName(BrokerAccount brokerAccount)
        {
            lock (_objLock)
            {
                var account_name = CompanyCollection.GetBrokerAccountName(brokerAccount);
                var account = this.Accounts.Find(x => x.BrokerAccount == brokerAccount);
                if (account != null && !string.IsNullOrEmpty(account.UserName))
                {
                    // For example, UserName "A" and broker name "B" give "A B"; with no nickname,
                    // only "B" is returned.
                    account_name = $"{account.UserName} {account_name}";
                }

                return account_name;
            }
        }


        /// <summary>
        /// 获取账户
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <returns></returns>
        public TradeAccount GetAccount(BrokerAccount brokerAccount)
        {
            lock (_objLock)
            {
                // Returns the stored instance itself, so changes made by the caller reach the live
                // list; GetAccounts hands out copies instead.
                return this.Accounts.Find(x => x.BrokerAccount == brokerAccount);
            }
        }
        public List<TradeAccount> GetAccounts(TradeGroup group, bool? isChecked = null, bool sortDefault = true)
        {
            if (null == group)
                return new List<TradeAccount>();
            return GetAccounts(group.GroupID, isChecked, sortDefault);
        }
        /// <summary>
        /// 账户登录状态
        /// </summary>
        /// <param name="brokerAccount"></param>
        /// <returns></returns>
        public bool GetLoginStatus(BrokerAccount brokerAccount, UseTraderMember useTraderMember = UseTraderMember.ALL)
        {
            // Picks the stock-option caller manager or the general one; the account counts as
            // logged in when that manager returns a caller for it.
            if (CompanyCollection.IsStockOptionAccount(brokerAccount))
            {
                return null != AppService.GetService<IStockOptionTradeCallerManagerService>().Get(brokerAccount, useTraderMember);
            }
            else
            {
                return null != AppService.GetService<ITradeCallerManagerService>().Get(brokerAccount, useTraderMember);
            }
        }
        public List<TradeAccount> GetAccounts(string groupID = "", bool? isChecked = null, bool sortDefault = true)
        {
            lock (_objLock)
            {
                List<TradeAccount> list = new List<TradeAccount>();
                // An empty or whitespace groupID means every account; otherwise only accounts
                // whose GroupID matches exactly.
                var accounts = string.IsNullOrWhiteSpace(groupID) ?
                    this.Accounts : this.Accounts.FindAll(x => x.GroupID == groupID);
                if (accounts == null || accounts.Count == 0) return list;
                // A null isChecked applies no filter; true or false keeps only accounts with that
                // IsAvailable value.
                accounts = isChecked == null ? accounts : accounts.FindAll(x => x.IsAvailable == isChecked);
                //先拷贝，保证线程安全
                accounts.ForEach(o => list.Add(o.DeepCopy()));
                // With sortDefault false, the copies keep the list's stored order.
                if (!sortDefault)
                    return list;
                //如果未指定才使用加入时间排序
                return string.IsNullOrWhiteSpace(groupID) ?
                     list.OrderBy(x => x.AddTime).ToList() :
                     list.OrderBy(x => x.Sequence).ToList();
            }
        }
        /// <summary>
        /// 新增账户
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public ResultInfo AddAccount(TradeAccount account)
        {
            lock (_objLock)
            {
                // A duplicate BrokerAccount is rejected with code -1, and the list is left
                // unchanged.
                if (this.Accounts.FindIndex(x => x.BrokerAccount == account.BrokerAccount) >= 0) return new ResultInfo(-1, "此账户已存在，不可重复添加");
                this.Add(account);
                this.SaveFile();
            }
            // The caller's own instance is raised, because Add stores that same object in the
            // list.
            AccountChanged?.Invoke(account, MutliTradeAccountOperate.ADD);
            return new ResultInfo();
        }
        /// <summary>
        /// 设置账户可用状态
        /// </summary>
        /// <param name="account"></param>
        /// <param name="isAvailable"></param>
        /// <returns></returns>
        public ResultInfo SetAccountIsAvailable(List<BrokerAccount> account, bool isAvailable)
        {
            List<TradeAccount> changedAccounts;
            var accountList = account;
            lock (_objLock)
            {

                // A null or empty input list returns the same error as when none of the accounts
                // is found.
                if (null == accountList || accountList.Count == 0) return new ResultInfo(-1, "账号不存在");

                var existAccounts = this.Accounts.FindAll(x => accountList.Contains(x.BrokerAccount));
                if (existAccounts.Count ==0) return new ResultInfo(-1, "账号不存在");
                // Only accounts whose flag actually differs are copied for notification; if none
                // differ, the method succeeds without saving or raising events.
                changedAccounts = existAccounts.FindAll(x => x.IsAvailable != isAvailable).Select(x => x.DeepCopy()).ToList();

                if(changedAccounts.Count == 0) return new ResultInfo();
                existAccounts.ForEach(o => { o.IsAvailable = isAvailable; });
                this.SaveFile();
            }

            //组状态改变，更改组中的交易账号的可用状态
            foreach (var changedAccount in changedAccounts)
            {
                // The group is not changed, so the same group ID is passed as both new and old.
                AccountGroupChanged?.Invoke(changedAccount.BrokerAccount, changedAccount.GroupID, changedAccount.GroupID);
            }

            return new ResultInfo();
        }

        /// <summary>
        /// 设置账户使用次数
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderShare"></param>
        public ResultInfo SetAccountUserOrderShare(BrokerAccount account, int orderShare)
        {
            int index;
            lock (_objLock)
            {
                // The index is kept outside the lock so the stored account can be passed to the
                // event afterwards.
                index = this.Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0) return new ResultInfo(-1, "账号不存在");
                this.Accounts[index].OrderShare = orderShare;
                this.SaveFile();
            }

            AccountChanged?.Invoke(this.Accounts[index], MutliTradeAccountOperate.ORDERSHARECHANGED);
            return new ResultInfo();
        }
        /// <summary>
        /// 设置账户使用倍数
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderMultiple"></param>
        /// <returns></returns>
        public ResultInfo SetAccountUserOrderMultiple(BrokerAccount account, decimal orderMultiple)
        {
            lock (_objLock)
            {
                var index = this.Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0) return new ResultInfo(-1, "账号不存在");
                // The multiple is saved without raising an event.
                this.Accounts[index].OrderMultiple = orderMultiple;
                this.SaveFile();
            }
           
            return new ResultInfo();
        }
        public ResultInfo SetAccountUserName(BrokerAccount account, string UserName)
        {
            var index = this.Accounts.FindIndex(x => x.BrokerAccount == account);
            lock (_objLock)
            {
                if (index < 0) return new ResultInfo(-1, "账号不存在");
                this.Accounts[index].UserName = UserName;
                this.SaveFile();
            }
            AccountChanged?.Invoke(this.Accounts[index], MutliTradeAccountOperate.NAMECHANGED);
            return new ResultInfo();
        }
        public ResultInfo SetAccountApi(BrokerAccount account, int apiID)
        {
            lock (_objLock)
            {
                var index = this.Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0) return new ResultInfo(-1, "账号不存在");
                // The change is made on the stored BrokerAccount's ApiID, and no event is raised.
                this.Accounts[index].BrokerAccount.ApiID = apiID;
                this.SaveFile();
            }
            return new ResultInfo();
        }
        public ResultInfo SetAccountCounter(BrokerAccount account, int counterID, int apiID)
        {
            lock (_objLock) 
            {
                var index = this.Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0) return new ResultInfo(-1, "账号不存在");
                // CounterID and ApiID are set together and saved in one write.
                this.Accounts[index].BrokerAccount.CounterID = counterID;
                this.Accounts[index].BrokerAccount.ApiID = apiID;
                this.SaveFile();
            }
            
            return new ResultInfo();
        }
        public ResultInfo SetAccounPassword(BrokerAccount account, string password)
        {
            // A null or whitespace password is rejected before any lookup.
            if (string.IsNullOrWhiteSpace(password)) return new ResultInfo(-1, "新密码为空");
            lock (_objLock)
            {
                var index = this.Accounts.FindIndex(x => x.BrokerAccount == account);
                if (index < 0) return new ResultInfo(-1, "账号不存在");
                this.Accounts[index].BrokerAccount.Password = password;
                this.SaveFile();
            }
            return new ResultInfo();
        }
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        private void Add(TradeAccount account)
        {
            // AddTime is always overwritten, and GetAccounts uses it to order the full list.
            account.AddTime = DateTime.Now;
            // On an empty list, the caller's Sequence is kept.
            if (this.Accounts.Count > 0)
            {
                // For example, group G holding Sequences 0, 1 and 2 plus another account at 5:
                // adding to G gives 3, and adding with no group gives 6.
                var max = this.Accounts.Select(x => x.Sequence).Max();
                if (!string.IsNullOrEmpty(account.GroupID))//如果添加账户时指定了组ID，则将增加到组中
                {
                    var accoutns = this.Accounts.FindAll(x => x.GroupID == account.GroupID);
                    // When the named group has no members yet, the caller's Sequence is kept.
                    if (accoutns.Count > 0)
                    {
                        max = accoutns.Select(x => x.Sequence).Max();
                        account.Sequence = max + 1;
                    }
                }
                else
                {
                    account.Sequence = max + 1;
                }
            }

            this.Accounts.Add(account);
        }
        /// <summary>
        /// 轮询账户置顶
        /// </summary>
        /// <param name="account"></param>
        public bool UpTop(BrokerAccount account)
        {
            var tradeAccount = this.Accounts.Find(x => x.BrokerAccount == account);
            lock (_objLock)
            {
                // Only an existing account that belongs to a group can be put on top; otherwise
                // the method returns false without saving.
                if (tradeAccount == null || string.IsNullOrEmpty(tradeAccount.GroupID)) return false;
                var groupAccounts = this.Accounts.FindAll(x => x.GroupID == tradeAccount.GroupID);
                // The chosen account gets 0 and the others are numbered from 1 in list order; for
                // example, A(0), B(1), C(2) with UpTop(C) give C=0, A=1, B=2.
                tradeAccount.Sequence = 0;
                int index = 1;
                foreach (var o in groupAccounts)
                {
                    //重置倍数与使用次数
                    o.OrderMultiple = 1.00M;
                    o.OrderShare = 1;

                    if (o.BrokerAccount == account) continue;
                    o.Sequence = index;
                    index++;
                }
                this.SaveFile();
            }
            AccountChanged?.Invoke(tradeAccount, MutliTradeAccountOperate.RANDEM);
            return true;
        }
        /// <summary>
        /// 设置账户组
        /// </summary>
        /// <param name="account"></param>
        /// <param name="groupID"></param>
        public ResultInfo SetAccountGroup(BrokerAccount account, string groupID)
        {
            string oldGroupID = string.Empty;
            TradeAccount at, top;
            lock (_objLock)
            {
                at = this.Accounts.Find(x => x.BrokerAccount == account);
                if (at == null) return new ResultInfo(-1, "此账号不存在");

                oldGroupID = at.GroupID;

                //如果账户组发生变化，则原先组账户委托关系解除
                this.RemoveAccountOrders(account, oldGroupID);

                // The moved account goes after the last account of the target group, or gets 0 if
                // that group is empty.
                var accoutns = this.Accounts.FindAll(x => x.GroupID == groupID);
                if (accoutns.Count > 0)
                {
                    var max = accoutns.Select(x => x.Sequence).Max();
                    at.Sequence = max + 1;
                }
                else
                {
                    at.Sequence = 0;
                }
                at.GroupID = groupID;
                // Moving an account into a group always marks it available.
                at.IsAvailable = true;
                this.SaveFile();
            }
            AccountChanged?.Invoke(at, MutliTradeAccountOperate.GROUPCHANGED);
            //修改后原组的粗排交易顺序订阅,原先组账户排序需要置顶
            var accounts = this.Accounts.FindAll(x => x.GroupID == oldGroupID).OrderBy(x => x.Sequence).ToList();
            top = accounts.FirstOrDefault();
            if (accounts.Count > 0 && top.Sequence != 0)
            {
                this.UpTop(top.BrokerAccount);
            }

            // Raised last, after any AccountChanged events from the UpTop call above.
            AccountGroupChanged?.Invoke(account, groupID, oldGroupID);

            return new ResultInfo();
        }
        /// <summary>
        /// 移除账户发出的条件单与服务器委托
        /// </summary>
        /// <param name="account"></param>
        /// <param name="oldGroupID"></param>
        private void RemoveAccountOrders(BrokerAccount account, string oldGroupID)
        {
            // Ungrouped accounts skip this step; the Task is not awaited, so the removals may
            // finish after the caller has returned.
            if (!string.IsNullOrEmpty(oldGroupID))
            {
                Task.Run(async () =>
                {
                    await AppService.GetService<IOrderParentManagerService>().Remove(account);
                    AppService.GetService<IMultiCondiOrderManagerService>().RemoveAccount(account, oldGroupID);
                });
            }
        }
        /// <summary>
        /// 移除交易账户
        /// </summary>
        /// <param name="account"></param>
        public ResultInfo Remove(TradeAccount account)
        {
            lock (_objLock)
            {
                var index = this.Accounts.FindIndex(x => x.BrokerAccount == account.BrokerAccount);
                if(index < 0) return new ResultInfo(-1, "此账号已不存在");
                //移除账户同时，需要将相关条件单取消
                this.RemoveAccountOrders(account.BrokerAccount, account.GroupID);
                this.Accounts.RemoveAt(index);
                this.SaveFile();
            }
            AccountChanged?.Invoke(account, MutliTradeAccountOperate.DELETE);
            AccountGroupChanged?.Invoke(account.BrokerAccount, "", account.GroupID);
            // Also drops the account's stock/future trade caller after the events are raised.
            AppService.GetService<ITradeCallerManagerService>().RemoveTradeCaller(account.BrokerAccount, UseTraderMember.OnlyStockFuture, false);
            return new ResultInfo();
        }

        /// <summary>
        /// 移除账户组
        /// </summary>
        /// <param name="groupID"></param>
        public void RemoveAccountsGroup(string groupID)
        {
            // Members become ungrouped while their Sequence values stay as they are, and no events
            // are raised.
            if (string.IsNullOrWhiteSpace(groupID)) return;
            lock (_objLock)
            {
                Accounts.FindAll(x => x.GroupID == groupID)
                        .ForEach(x => {

                            x.GroupID = string.Empty; });
                this.SaveFile();
            }
        }

        private void SaveFile()
        {
            try
            {
                var data = new TradeAccountListModel();
                foreach (var add in Accounts)
                {
                    // Encrypts a deep copy so that the live list keeps plaintext passwords.
                    var add_org = add.DeepCopy();

                    //密码加密
                    add_org.BrokerAccount.Password = Encrypt(add_org.BrokerAccount.Password);
                    data.TradeAccounts.Add(add_org);
                }
                // Any exception is logged and swallowed, so the change then stays in memory only.
                AppService.ConfigAccessor.Set(data);
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        private void LoadFile()
        {
            try
            {
                // If the stored data or its list is null, or an exception is thrown, the current
                // Accounts list is kept.
                var data = AppService.ConfigAccessor.Get<TradeAccountListModel>();
                if (data != null && data.TradeAccounts != null)
                {
                    //账户密码解密
                    data.TradeAccounts.ForEach(x => x.BrokerAccount.Password = Decrypt(x.BrokerAccount.Password));
                    this.Accounts = data.TradeAccounts;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Trade.LogError(ex.ToString());
            }
        }

        string Encrypt(string message)
        {
            // The plaintext is turned into UTF-8 bytes and then Base64 before AES encryption;
            // Decrypt reverses these steps, decrypting first and then decoding the Base64 back to
            // UTF-8.
            var msg = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(message));//先转化为base64
            return Cryptography.AESEncrypt("YOUR_AES_KEY", msg, "0000000000000000", true);
        }

        string Decrypt(string msgEncrypt)
        {
            var msg = Cryptography.AESDecrypt("YOUR_AES_KEY", msgEncrypt, "0000000000000000", true);
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(msg));
        }
    }
}
