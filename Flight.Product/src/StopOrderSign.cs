/*
 * Makes sure the user has signed the condition-order risk agreement. Process tries cheap exits
 * first: the static _signInfo cache, then the persisted CondiOrderSigned setting, then a missing
 * counter or missing company/counter IDs. Otherwise it asks the server for the signing status,
 * caches the reply, and if still unsigned runs Sign. Sign shows a modal agreement window, submits
 * the answers and binds the account when needed. Only a full success writes CondiOrderSigned,
 * after which later calls return at once for any account.
 */
using Flight.Base;
using Flight.Sdk;
using Jalsavan.Sdk;
using System;
using System.Threading.Tasks;

namespace Flight.Product
{
    /// <summary>
    /// 条件单签署业务逻辑
    /// </summary>
    public static class StopOrderSign
    {
        /// <summary>
        /// Process's conditionType: 1 a normal (cloud) condition order, 2 a smart one.
        /// </summary>
        public enum SignType { CondSetting = 1 }

        /// <summary>
        /// 签约状态
        /// </summary>
        private static StopSignResult _signInfo = new StopSignResult();

        /// <summary>
        /// 签约相关业务
        /// </summary>
        /// <param name="conditionType">条件单类型(1正常单，2智能单)</param>
        /// <returns></returns>
        public static async Task<ResultInfo> Process(int conditionType, BrokerAccount account)
        {
            // Cached flags: sign covers type 1 and signCondition covers type 2; any other type
            // skips both checks.
            if (conditionType == 1 && _signInfo.sign) { return new ResultInfo(); }  // 非智能单已签约
            if (conditionType == 2 && _signInfo.signCondition) { return new ResultInfo(); } // 智能单已签约

            // A persisted true skips signing for both types and for every account.
            var condiSigned = Jalsavan.Sdk.AppService.ConfigAccessor.GetProperty((TradeSettings ts) => ts.Common.CondiOrderSigned);
            if (condiSigned == true) { return new ResultInfo(); }

            // With no counter for the account, it returns success without signing.
            var counter = CompanyCollection.GetCounter(account);
            if (counter == null)
            {
                return new ResultInfo();
            }
            RiskUserInfo userInfo = new RiskUserInfo()
            {
                CompanyID = counter?.OutCompanyID,
                CounterID = counter?.OutCounterID,
                UserID = NewProtocol.CurrentToken.UserId,
                UserAccount = NewProtocol.UserName,
                TradeAccount = account?.AccountID
            };
            // The checks on these IDs decide whether signing happens at all; a missing ID returns
            // success without signing.
            if (string.IsNullOrEmpty(userInfo.CompanyID) || string.IsNullOrEmpty(userInfo.CounterID))
            {
                return new ResultInfo();    // 内集用户没有交易权限（从柜台来的ID信息错误），不做签约
            }
            var stopOrderApi = new StopOrderSignApi(userInfo);
            // A query error, or a reply with no data, is returned as a failed ResultInfo carrying
            // the server's code and message.
            var result = await stopOrderApi.GetUserInfo();
            if (result.IsError || result.Data == null)
            {
                return new ResultInfo<StopSignResult>(result.ErrorNo, result.ErrorMsg, null);
            }
            // The server reply replaces the cache, so the early checks at the top of this method
            // see it on the next call.
            _signInfo = result.Data;
            if (conditionType == 1 && _signInfo.sign)
            {
                return new ResultInfo();    // 非智能单已签约
            }
            if (conditionType == 2 && _signInfo.signCondition)
            {
                return new ResultInfo();    // 智能单已签约
            }
            // Sign creates and shows its window before its first await, so that part runs on the
            // thread that called Process.
            var res = await Sign(userInfo).ConfigureAwait(false);
            if (res.IsError)
            {
                return res;
            }
            // Persisted only after Sign succeeds; an error from Sign returns before this point.
            Jalsavan.Sdk.AppService.ConfigAccessor.SetProperty((TradeSettings ts) => ts.Common.CondiOrderSigned, true);

            return new ResultInfo();
        }

        /// <summary>
        /// 调用H5签约流程
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static async Task<ResultInfo> Sign(RiskUserInfo userInfo)
        {
            // The window's owner is the application's parent window.
            StopOrderSignWindow signWindow = new StopOrderSignWindow(AppManager.GetInstance().ParentWindow ?? null!);
            // The page address carries the running application's version as a parameter.
            string urlData = $"https://comment.example/futures/riskagreement/index.html#showButton=true&type=pc" +
                 $"&version={Privotec.Util.ApplicationHelper.GetExeVersion()}";
            // If Init fails, the error is returned without showing the window.
            ResultInfo res = signWindow.Init(urlData);
            if (res.IsError)
            {
                return res;
            }
            signWindow.ShowDialog();
            // H5Info is a static field on the window type. Null means no answers came back: a
            // DialogResult other than true gives -1, and true gives -10.
            if (StopOrderSignWindow.H5Info == null)
            {
                if (signWindow.DialogResult != true)
                {
                    return new ResultInfo(-1, "问卷测评异常，请联系客服！");
                }
                else
                {
                    return new ResultInfo(-10, "关闭签约弹窗");
                }
            }
            var signApi = new StopOrderSignApi(userInfo);
            // Sends the answers and the interval time collected by the page.
            var signRes = await signApi.RiskSign(StopOrderSignWindow.H5Info.answer, StopOrderSignWindow.H5Info.intervaltime).ConfigureAwait(false);
            if (signRes.IsError)
            {
                return signRes;
            }
            // Both cached flags are set after a successful sign, whatever conditionType started
            // the flow.
            _signInfo.sign = true;
            _signInfo.signCondition = true;

            // Binds when the cache says the account is not bound or is bound to another user id. A
            // bind error is returned even though the cached flags are already set.
            if (!_signInfo.bind || _signInfo.userid != userInfo.UserID)
            {
                var bindRes = await signApi.RiskBind().ConfigureAwait(false);
                if (bindRes.IsError)
                {
                    return bindRes;
                }
            }
            return new ResultInfo();
        }
    }
}
