/*
 * Service for trade groups. It lists groups and reports each group's login and account-selection
 * state, and runs add, remove, strategy-update and UpTop calls asynchronously, each returning a
 * ResultInfo. Events announce groups that are added, removed or given a new strategy.
 * GetOrderQuantity turns an input volume into a quantity for one account.
 */
using Flight.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface
{
    public interface ITradeGroupService
    {
        event Action<TradeGroup> AddTradeGroupEvent;
        event Action<TradeGroup> RemoveTradeGroupEvent;
        event Action<TradeGroup> UpdateGroupStrategyEvent;

        List<TradeGroup> GetGroups();
        bool? GetLoginStatus(string groupID); // 返回null不存在，false登录中，true已登录
        bool IsAllAccountsChecked(string groupID); // 投资组账户是否全选
        Task<ResultInfo<TradeGroup>> AddGroup(string groupName);
        Task<ResultInfo> RemoveGroup(string groupID);
        Task<ResultInfo> UpdateGroupStrategy(string groupID, TradeGroupStrategy tradeGroupStrategy);
        Task<ResultInfo> UpTop(string groupID);
        int GetOrderQuantity(string groupID, int inputVol, BrokerAccount account);
        int GetOrderQuantity(TradeGroup group, int inputVol, TradeAccount account);
    }
}
