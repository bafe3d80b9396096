/*
 * Fetches the user's activity and product entitlements from HTTP endpoints and keeps them in
 * static lists on ActivityManager, which the IsSupport flags then read.
 * GetSmartTradeActivityBenefits fills UserPermissions. GetSmartTradeOrRepositonSignInfo fills
 * ActivityPermissions and reports whether either of two activities is present.
 * UploadActivitiesProgress calls that check first, so each upload also refreshes
 * ActivityPermissions, and then posts a count of new orders for the day. Both lists are shared
 * across the process and are replaced wholesale on each fetch, never merged.
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Core;

namespace Flight.BusinessModule
{
    /// <summary>
    /// Shape of the activity-details reply; its Data becomes the new ActivityPermissions list
    /// exactly as it arrives, even when it is null.
    /// </summary>
    public class ActivitiesPermissionsReply
    {
        public string Code { get; set; }

        public string Msg { get; set; }

        public List<ActivityPermissions> Data { get; set; }
    }


    /// <summary>
    /// Shape of the entitlement reply; its Data replaces UserPermissions in the same way.
    /// </summary>
    public class UserPermissionsReply
    {
        public string Code { get; set; }

        public string Msg { get; set; }

        public List<UserPermissions> Data { get; set; }
    }

    public class ActivityPermissions
    {
        /// <summary>
        /// 移仓助手 / 算法拆单 的活动Id
        /// </summary>
        public string Activity_Id { get; set; }
        public string Activity_Name { get; set; }

        /// <summary>
        /// 活动加入时间
        /// </summary>
        public DateTime Enter_Time { get; set; }
    }


    public class UserPermissions
    {
        /// <summary>
        /// 移仓助手 / 算法拆单 的产品Id
        /// </summary>
        public string Product_Id { get; set; }
        public string Product_Name { get; set; }

        /// <summary>
        /// 14天的截止期
        /// </summary>
        public long Expire_Time { get; set; }
    }

    //活动管理类
    public class ActivityManager
    {
        private static List<ActivityPermissions> _activityPermissions = new List<ActivityPermissions>();
        public static List<ActivityPermissions> ActivityPermissions
        {
            get
            {
                return _activityPermissions;
            }
            private set
            {
                _activityPermissions = value;
            }
        }

        private static List<UserPermissions> _userPermissions = new List<UserPermissions>();

        public static List<UserPermissions> UserPermissions
        {
            get
            {
                return _userPermissions;
            }
            private set
            {
                _userPermissions = value;
            }
        }

        /// <summary>
        /// 是否支持开启 智能参与
        /// </summary>
        /// <returns></returns>
        public static bool IsSupportSmartTrade
        {
            get
            {
                // A null list reads as unsupported, because the null-conditional covers a reply
                // whose Data was null. Matching is exact on the product name.
                return UserPermissions?.Find(o => o.Product_Name == "算法拆单") != null;
            }
        }
        /// <summary>
        /// 是否支持 雷达移仓
        /// </summary>
        public static bool IsSupportReposition
        {
            get
            {
                return UserPermissions?.Find(o => o.Product_Name == "移仓助手") != null;
            }
        }

        /// <summary>
        /// 获取用户活动权益
        /// </summary>
        /// <returns></returns>
        public static async Task GetSmartTradeActivityBenefits()
        {
            string url = string.Format(HttpManager.GetReplaceUrl(UrlType.ActivityEquity));

            string cookie = await CookieManager.ForceGetCookie();

            string result = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", cookie: cookie);

            // An empty response resets the list to empty instead of keeping the previous
            // entitlements, so both support flags turn false.
            if (!string.IsNullOrEmpty(result))
            {
                var reply = result.DeserializeObjectByString<UserPermissionsReply>();
                UserPermissions = reply.Data;
            }
            else
            {
                UserPermissions=new List<UserPermissions>();
            }
            return;
        }

        public static async Task UploadActivitiesProgress(BrokerAccount account, bool isUploadTradeNum = false)
        {
            // IsMoNi is checked first, so no request is sent at all for those accounts. The
            // sign-info call runs only for other accounts and refreshes ActivityPermissions as a
            // side effect.
            if (!CompanyCollection.IsMoNi(account) && await GetSmartTradeOrRepositonSignInfo())
            {
                int num = 0;
                // When trade counting is not requested, num stays 0 and the post still goes out
                // with a frequency of 0.
                if (isUploadTradeNum)
                {
                    var accounts = AppService.GetService<ITradeAccountService>().GetAccounts("", null, true);
                    if (account != null)
                    {
                        // Orders of the passed account are counted here directly, whether or not
                        // that account has trade callers registered.
                        var infos = AppService.TradeDataCenter.GetOrderInfos(account);
                        num += infos.Count(k => k.Status == OrderStatus.New);
                    }

                    if (accounts != null)
                    {
                        accounts.ForEach(o =>
                        {
                            if (AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(o.BrokerAccount, UseTraderMember.TradeCall))
                            {
                                var infos = AppService.TradeDataCenter.GetOrderInfos(o.BrokerAccount);
                                // The passed account is skipped in the loop so its orders are not
                                // counted twice. For example, 2 New orders on it plus 3 on another
                                // account with trade callers give num 5.
                                if (infos != null && o.BrokerAccount != account)
                                {
                                    num += infos.Count(k => k.Status == OrderStatus.New);
                                }
                            }
                        });
                    }
                }

                string cookie = await CookieManager.ForceGetCookie();

                dynamic user = new Dictionary<string, string>()
                {
                    { "date", DateTime.Now.ToString("yyyy-MM-dd") },
                    { "client",  "pc" },
                    { "trade_frequency", num.ToString() }
                };


                string body = JsonHelper.SerializeObjectByModel(user);
                string result = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.ReportActivityProgress), body, "application/json", cookie: cookie);
            }
        }


        /// <summary>
        /// 获取当前账户移仓助手和算法拆单的权限
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> GetSmartTradeOrRepositonSignInfo()
        {
            string url = string.Format(HttpManager.GetReplaceUrl(UrlType.ActivityEquityDetails));

            string cookie = await CookieManager.ForceGetCookie();

            string result = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", cookie: cookie);

            if (!string.IsNullOrEmpty(result))
            {
                var reply = result.DeserializeObjectByString<ActivitiesPermissionsReply>();
                ActivityPermissions = reply.Data;
                // Returns true when any entry carries either activity id literal; an entry for
                // just one of the two is enough.
                if (ActivityPermissions!=null && ((ActivityPermissions.Find(o => o.Activity_Id == "SMART_TRADE_APP_ID") != null) || (ActivityPermissions.Find(o => o.Activity_Id == "REPOSITION_APP_ID") != null)))
                {
                    return true;
                }
            }
            else
            {
                // With no response the list becomes empty and the method returns false. A null
                // Data leaves the list null and also returns false.
                ActivityPermissions = new List<ActivityPermissions>();
            }
            return false;
        }
    }
}
