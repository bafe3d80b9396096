/*
 * Holds the trade groups, loads them from and saves them to the config accessor, and reloads them
 * whenever that config entry changes. Adding, removing, changing a group's strategy and moving a
 * group to the top run under an async lock and save the whole list. The first three raise their
 * event after the lock is released, while moving to the top raises none. It also reports a group's
 * login status from which member accounts have live trade connections. It derives each account's
 * order quantity from the group's strategy.
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Product.Data
{
    class TradeGroupManager: ITradeGroupService
    {
        public event Action<TradeGroup> AddTradeGroupEvent;
        public event Action<TradeGroup> RemoveTradeGroupEvent;
        public event Action<TradeGroup> UpdateGroupStrategyEvent;

        /// <summary>
        /// An async lock is needed because RemoveGroup awaits inside the critical section, which a
        /// C# lock statement does not allow.
        /// </summary>
        private readonly AsyncLock _objLock = new AsyncLock();

        /// <summary>
        /// LoadFile and UpTop replace this list wholesale, so a list obtained earlier from
        /// GetGroups is no longer the one edited afterwards.
        /// </summary>
        public List<TradeGroup> Groups { get; private set; } = new List<TradeGroup>();
        /// <summary>
        /// AddGroup refuses a new group once this many exist.
        /// </summary>
        private readonly int maxGroupNumber=10;
        public TradeGroupManager()
        {
            LoadFile();
            // Loading happens before subscribing, so the list is filled even if no change
            // notification ever arrives.
            AppService.ConfigAccessor.Subscribe<TradeGroupListModel, TradeGroupListModel>(s => s, OnTradeGroupListChanged);
        }

        /// <summary>
        /// 交易员管理中数据发生变化后，同步到本进程
        /// </summary>
        void OnTradeGroupListChanged()
        {
            LoadFile();
        }

        /// <summary>
        /// Tri-state result: false when the group has no accounts or none has a connection, true
        /// when all do, and null when only some do, e.g. 2 of 3 connected gives null.
        /// </summary>
        public bool? GetLoginStatus(string groupID)
        {
            var tas = AppService.GetService<ITradeAccountService>().GetAccounts(groupID, null, true);
            if(tas == null || tas.Count == 0)
            {
                return false;
            }

            int succ = 0;
            foreach (var ta in tas)
            {
                if (AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(ta.BrokerAccount))
                {
                    succ++;
                }
            }
            if (succ == 0)
            {
                return false;
            }
            else if (succ == tas.Count)
            {
                return true;
            }
            return null;
        }

        /// <summary>
        /// 判断全选框是否选中
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public bool IsAllAccountsChecked(string groupID)
        {
            // Returns true when this query yields null or an empty list, false as soon as it
            // returns any account.
            var result = AppService.GetService<ITradeAccountService>().GetAccounts(groupID, false);
            if (result != null && result.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks run in order: blank name, duplicate name, group limit, then an empty account list
        /// from the account service; only the name check runs outside the lock.
        /// </summary>
        public async Task<ResultInfo<TradeGroup>> AddGroup(string groupName)
        {
            if (string.IsNullOrWhiteSpace(groupName))
                return new ResultInfo<TradeGroup>(-1, "交易组名称为空");

            TradeGroup trader;
            using (await _objLock.LockAsync())
            {
                var index = Groups.FindIndex(x => x.GroupName == groupName);
                if (index >= 0)
                {
                    return new ResultInfo<TradeGroup>(-1, "该交易组已存在");
                }
                if (Groups.Count>= maxGroupNumber)
                {
                    return new ResultInfo<TradeGroup>(-1, "交易组数量已达上限");
                }
                var tas = AppService.GetService<ITradeAccountService>().GetAccounts("");
                if (tas.Count==0)
                {
                    return new ResultInfo<TradeGroup>(-1, "请先添加交易账户");
                }
                trader = Add(groupName);
                SaveFile();
            }
            AddTradeGroupEvent?.Invoke(trader);
            return new ResultInfo<TradeGroup>(0, "OK", trader);
        }

        /// <summary>
        /// 用于绑定用
        /// </summary>
        /// <returns></returns>
        public List<TradeGroup> GetGroups()
        {
            return Groups;
        }

        /// <summary>
        /// Must be called under _objLock. A new group gets one more than the highest Sequence, e.g.
        /// 0, 1, 4 gives 5, while the first group keeps TradeGroup's default Sequence.
        /// </summary>
        TradeGroup Add(string groupName)
        {
            TradeGroup trader = new TradeGroup();
            trader.GroupName = groupName;
            trader.GroupID = Guid.NewGuid().ToString();
            trader.CreateTime = DateTime.Now;
            if (Groups.Count>0)
            {
                var max = Groups.Select(x => x.Sequence).Max();
                trader.Sequence = max+1;
            }
            Groups.Add(trader);

            return trader;
        }


        public async Task<ResultInfo> RemoveGroup(string groupID)
        {
            TradeGroup trader;
            using (await _objLock.LockAsync())
            {
                var index = Groups.FindIndex(x => x.GroupID == groupID);
                if (index < 0)
                {
                    return new ResultInfo(-1, "该交易组已不存在");
                }
                trader = Groups[index];


                // The group leaves the list before its accounts and orders are cleaned up, and the
                // order removal is awaited while still holding the lock.
                Groups.RemoveAt(index);
                //需要先处理账户，让交易账户联动状态生效
                AppService.GetService<ITradeAccountService>().RemoveAccountsGroup(groupID);
                await AppService.GetService<IOrderParentManagerService>().Remove(groupID);
                AppService.GetService<IMultiCondiOrderManagerService>().Remove(groupID);

                SaveFile();
            }
            RemoveTradeGroupEvent?.Invoke(trader);
            return new ResultInfo();
        }

        public async Task<ResultInfo> UpdateGroupStrategy(string groupID, TradeGroupStrategy tradeGroupStrategy)
        {
            TradeGroup result;
            using (await _objLock.LockAsync())
            {
                result = Groups.Find(x => x.GroupID == groupID);
                if (result == null)
                {
                    return new ResultInfo(-1, "该交易组已不存在");
                }
                result.OrderStrategy = tradeGroupStrategy;
                
                SaveFile();
            }
            UpdateGroupStrategyEvent?.Invoke(result);
            return new ResultInfo();
        }

        public async Task<ResultInfo> UpTop(string groupID)
        {
            // The chosen group gets 0 and the others are renumbered from 1 in their current list
            // order, then the list is sorted. For A, B, C with C topped this gives C=0, A=1, B=2,
            // and any gaps in the old numbers are closed.
            using (await _objLock.LockAsync())
            {
                var index = Groups.FindIndex(x => x.GroupID == groupID);
                if (index < 0)
                {
                    return new ResultInfo(-1, "该交易组已不存在");
                }
                Groups[index].Sequence = 0;
                int sequence = 1;
                foreach (var account in Groups)
                {
                    if (account.GroupID != groupID)
                    {
                        account.Sequence = sequence;
                        sequence++;
                    }
                }
                Groups = Groups.OrderBy(x => x.Sequence).ToList();

                SaveFile();
            }
            return new ResultInfo();
        }

        public int GetOrderQuantity(string groupID, int inputVol, BrokerAccount account)
        {
            // Reads Groups without the lock; an unknown group or account leaves the input volume
            // unchanged.
            var group = Groups.Find(x => x.GroupID == groupID);
            var tradeAccount = AppService.GetService<ITradeAccountService>().GetAccount(account);
            if (group == null || tradeAccount == null)
            {
                return inputVol;
            }

            return GetOrderQuantity(group, inputVol, tradeAccount);
        }

        public int GetOrderQuantity(TradeGroup group, int inputVol, TradeAccount account)
        {
            var tradeAccounts = AppService.GetService<ITradeAccountService>().GetAccounts(group, true);
            // The first account returned for the group acts as the master; without one every
            // account gets 0.
            var masterTradeAccount= AppService.GetService<ITradeAccountService>().GetAccounts(group)?.FirstOrDefault();
            if (masterTradeAccount == null)
            {
                return 0;
            }

            // Strategies not listed below leave the quantity at 1.
            int qty = 1;
            switch (group.OrderStrategy)
            {
                case TradeGroupStrategy.ByMultiple:
                    // Scales the input by this account's multiple relative to the master's, e.g.
                    // if Divide yields 1.5, an input of 10 becomes 15.
                    qty = (int)(account.OrderMultiple.Divide(masterTradeAccount.OrderMultiple) * inputVol);
                    break;
                case TradeGroupStrategy.ByConvertRatio:
                    // Math.Round to one decimal and then the int cast truncates, so 7.96 becomes
                    // 8.0 and then 8, while 7.94 becomes 7.9 and then 7.
                    qty = (int)(Math.Round(AppService.TradeDataCenter.GetAssetInfo(account.BrokerAccount).CurrentBalance.Divide(AppService.TradeDataCenter.GetAssetInfo(masterTradeAccount.BrokerAccount).CurrentBalance) * inputVol, 1));
                    break;
                case TradeGroupStrategy.ByAmount:
                    qty =(int) (Math.Round(AppService.TradeDataCenter.GetAssetInfo(account.BrokerAccount).Available.Divide(AppService.TradeDataCenter.GetAssetInfo(masterTradeAccount.BrokerAccount).Available) * inputVol,1));
                    break;
                case TradeGroupStrategy.Average:
                    // Integer division drops the remainder, so 10 lots over 3 accounts gives 3
                    // each.
                    qty = inputVol / tradeAccounts.Count;
                    break;
                case TradeGroupStrategy.ByOrderShare:
                    var totals = tradeAccounts.Sum(x => x.OrderShare);
                    // This account's share of the summed OrderShare values of the accounts queried
                    // above, applied to the input volume.
                    qty = (account.OrderShare * inputVol).Divide(totals);
                    break;
                case TradeGroupStrategy.ByAmountRatio:
                    // Despite its name, this is only this account's balance; it is divided by the
                    // sum of CurrentBalance over the accounts queried above.
                    var totalBalance = AppService.TradeDataCenter.GetAssetInfo(account.BrokerAccount).CurrentBalance;
                    
                    var assets = AppService.TradeDataCenter.GetAssetInfos(tradeAccounts.Select(x=>x.BrokerAccount).ToList());
                    var totalGroup = assets.Sum(x => x.CurrentBalance);
                    qty = (int)(Math.Round(totalBalance.Divide(totalGroup) * inputVol, 1));
                    break;

            }
            LogHelper.Trade.LogInfo($"TradeGroup, Strategy:{group.OrderStrategy} Account:{account.BrokerAccount} Quantity:{qty}");
            return qty;

        }

        private void SaveFile()
        {
            // Failures are only logged, so the calling operations still report success and raise
            // their events.
            try
            {
                var model = new TradeGroupListModel();
                model.TradeGroups = Groups;
                AppService.ConfigAccessor.Set(model);

            }
            catch (Exception e)
            {
                LogHelper.Trade.LogError(e.ToString());
            }
        }

        private void LoadFile()
        {
            try
            {
                var model = AppService.ConfigAccessor.Get<TradeGroupListModel>();
                // A missing model leaves the current Groups in place; otherwise the loaded list
                // replaces it.
                if (model != null)
                {
                    Groups = model.TradeGroups;
                }
            }
            catch (Exception e)
            {
                LogHelper.Trade.LogError(e.ToString());
            }
        }
    }
}
