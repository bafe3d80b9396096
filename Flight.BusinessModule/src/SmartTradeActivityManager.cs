/*
 * Fetches the signed-in user's product permissions and activity sign-ups over HTTP into static
 * lists, and reports a count of filled orders to an activity endpoint.
 * GetSmartTradeActivityBenefits fills UserPermissions, which IsSupportSmartTrade reads; until it
 * has run, that list is null and the property gives false. UploadActivitiesProgress first calls
 * GetSmartTradeSignInfo, which refreshes ActivityPermissions and decides whether anything is
 * posted. Each request takes a freshly forced cookie and a 4000 timeout argument.
 */
using Flight.Base;
using Flight.TradeCenter;
using Flight.TradeCenter.DataCenter;
using Privotec.Sdk;
using Privotec.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Flight.BusinessModule
{
    public class SmartTradeActivityManager
    {
        static List<ActivityPermissions> _activityPermissions;

        static List<UserPermissions> _userPermissions;

        /// <summary>
        /// Built again on every access from the current token's account, so it points under
        /// users\&lt;account&gt; for whoever is signed in at that moment.
        /// </summary>
        static string filePath
        {
            get
            {
                string account = Jalsavan.Sdk.NewProtocol.CurrentToken.Info.Account;
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + account + "\\SmartTradeActivity.json");
            }
        }

        /// <summary>
        /// 算法报名的活动信息
        /// </summary>
        public static List<ActivityPermissions> ActivityPermissions
        {
            get { return _activityPermissions; }
            private set { _activityPermissions = value; }
        }

        /// <summary>
        /// 用户产品权限信息
        /// </summary>
        public static List<UserPermissions> UserPermissions
        {
            get { return _userPermissions; }
            private set { _userPermissions = value; }
        }

        public static bool IsSupportSmartTrade
        {
            get
            {
                // True only when a permission with that product name is present; a null list gives
                // false through the null-conditional call.
                return UserPermissions?.Find(o => o.Product_Name == "算法拆单") != null;
            }
        }

        /// <summary>
        /// 获取交易算法活动资格 结束后不用查询
        /// </summary>
        public async static Task GetSmartTradeActivityBenefits()
        {
            string url = string.Format(HttpManager.GetReplaceUrl(UrlType.Get_Product_Permissions));
            string cookie = await CookieManager.ForceGetCookie();
            string content = await HttpHelper.HttpGetStringAsync(url,"application/x-www-form-urlencoded",4000, null, null, cookie, null, (int)UrlVersion.V1);
            // A null or empty reply leaves an empty list rather than the previous one, so
            // IsSupportSmartTrade then reports false.
            if (!string.IsNullOrEmpty(content))
            {
                UserPermissions = JsonHelper.DeserializeObjectByString<UserPermissionsReply>(content).Data;
            }
            else
            {
                UserPermissions = new List<UserPermissions>();
            }
        }

        /// <summary>
        ///上报交易算法活动进度 
        /// </summary>
        public async static Task UploadActivitiesProgress(bool isUploadTradeNum = false)
        {
            // Returns without reporting when IsMoNi holds for the main caller's broker account.
            if (Flight.Base.CompanyCollection.IsMoNi(TradeCallerManager.Main?.BrokerAccount))
                return;
            // num stays 0 unless isUploadTradeNum is set, so a default call posts trade_frequency
            // "0" for today.
            int num = 0;
                // Nothing is posted unless the user is signed up for the tracked activity.
                if (await GetSmartTradeSignInfo())
                {
                    if(isUploadTradeNum)
                    {
                        //统计交易笔数
                        var accounts = TradeAccountManager.GetAccounts();
                        // The main account's filled orders are counted here and that account is
                        // skipped in the loop below, so they are not counted twice; with 3 filled
                        // on the main account and 2 on another logged-in account, num ends at 5.
                        if (TradeCallerManager.Main.BrokerAccount != null)
                        {
                            var list = DataCenterManger.OrderCenter.Get(TradeCallerManager.Main.BrokerAccount);
                            // OrderCenter.Get may return null for the main account; as with
                            // the other accounts below, a null list counts nothing.
                            num += list?.Count(k => k.Status == OrderStatus.Filled) ?? 0;
                        }
                        if (accounts != null)
                        accounts.ForEach(o =>
                        {
                            // Only accounts that are logged in as Member add to the count.
                            if (TradeAccountManager.GetLoginStatus(o.BrokerAccount, UseTraderMember.Member))
                            {
                                var list = DataCenterManger.OrderCenter.Get(o.BrokerAccount);
                                if (list != null && o.BrokerAccount != TradeCallerManager.Main.BrokerAccount)
                                {
                                    num += list.Count(k => k.Status == OrderStatus.Filled);
                                }
                            }
                        });
                    }


                    string cookie = await CookieManager.ForceGetCookie();
                    // The date is the local day in yyyy-MM-dd form; the reply to the post is not
                    // read.
                    var body = JsonHelper.SerializeObjectByModel(new Dictionary<string, string> { { "date", DateTime.Now.ToString("yyyy-MM-dd") }, { "client", "pc" }, { "trade_frequency", num.ToString() } });
                    await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.Post_Smart_Trade_Activity), body, "application/json",4000, null, null, cookie, null);
                }
        }

        /// <summary>
        /// 获取当前活动参与状况，交易算法行情层开关需要
        /// </summary>
        public async static Task<bool> GetSmartTradeSignInfo()
        {
            string url = string.Format(HttpManager.GetReplaceUrl(UrlType.Get_Smart_Trade_Activity));
            string cookie = await CookieManager.ForceGetCookie();
            string content = await HttpHelper.HttpGetStringAsync(url,"application/x-www-form-urlencoded",4000, null, null, cookie, null, (int)UrlVersion.V1);
            if (!string.IsNullOrEmpty(content))
            {
                // When the reply's Data is null, ActivityPermissions stays null and the method
                // returns false.
                ActivityPermissions = JsonHelper.DeserializeObjectByString<ActivitiesPermissionsReply>(content).Data;
                if (ActivityPermissions != null)
                {
                    // Sign-up is recognised by a single fixed activity id.
                    if (ActivityPermissions.Find(o => o.Activity_Id == "7110638646432104459") != null)
                    {
                        return true;
                    }
                }
            }
            else
            {
                ActivityPermissions = new List<ActivityPermissions>();
            }
            return false;


        }
    }
}
