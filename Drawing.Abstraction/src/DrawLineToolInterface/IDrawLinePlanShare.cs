using Privotec.Core;
using GalvoLin.Abstraction.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Drawing.Abstraction.DrawLineToolInterface
{
    /// <summary>
    /// Plan-sharing services from the host. The three handler properties are filled by the
    /// draw-line tool so the host can call back into it.
    /// </summary>
    public interface IDrawLinePlanShare
    {
        /// <summary>
        /// 因切换周期等操作，需重新分享或者通知按钮状态变更
        /// </summary>
        AppliedPeriodChanged AppliedPeriodChangedHandler { get; set; }

        /// <summary>
        /// 打开方案管理页
        /// </summary>
        OpenSherePlanManagerWindow OpenSherePlanManagerWindowHandler { get; set; }

        /// <summary>
        /// 更新当前方案的订阅关系
        /// </summary>
        UpdateSubscribedPlanDelegate UpdateSubscribedPlanHandler { get; set; }

        /// <summary>
        /// 应用到合约大于1需要通知, 或者分享取消后通知，改变按钮状态
        /// </summary>
        delegate void AppliedPeriodChanged();

        /// <summary>
        /// 打开方案管理页
        /// </summary>
        /// <param name="marketId"></param>
        /// <param name="stockCode"></param>
        /// <param name="period"></param>
        delegate void OpenSherePlanManagerWindow(string marketId, string stockCode, string period);

        /// <summary>
        /// 当前切换方案和 原来的方案ID不一致，需要修改此合约下方案的订阅关系，需要替换urlkey
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="periodID"></param>
        /// <param name="oldShareID"></param>
        /// <param name="newShareID"></param>
        /// <returns></returns>
        delegate bool UpdateSubscribedPlanDelegate(string market, string code, string periodID, long oldShareID, long newShareID);

        /// <summary>
        /// 打开画线社区
        /// </summary>
        /// <param name="security"></param>
        void OpenDrawLineCommunity(Security security);

        /// <summary>
        /// 获取自选股
        /// </summary>
        /// <returns></returns>
        Task<List<Security>> GetSelftStockList();

        /// <summary>
        /// 获取已选合约周期列表
        /// </summary>
        /// <returns></returns>
        List<PeriodInformation> GetSelectedPeriodsList(Market market);

        /// <summary>
        /// 是否能够打开分享页
        /// </summary>
        /// <returns></returns>
        bool DrawLineShareEnable();

        /// <summary>
        /// 打开web窗口
        /// </summary>
        /// <param name="title"></param>
        /// <param name="urlKey"></param>
        /// <param name="parameters"></param>
        void OpenWebDialogWindow(string title, string urlKey, string parameters);

        /// <summary>
        /// 打开分享页
        /// </summary>
        /// <param name="title"></param>
        /// <param name="urlKey"></param>
        /// <param name="data"></param>
        /// <param name="security"></param>
        void OpenDrawLineShareWindow(string title, string urlKey, string data, Security security);

        /// <summary>
        /// 获取品种代码
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        Task<string> GetVarityCodeAsync(Security security);

        /// <summary>
        /// 获取品种中文名称
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        Task<string> GetVarityNameAsync(Security security);

        /// <summary>
        /// 获取合约中文名称
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        Task<string> GetSecurityNameAsync(Security security);
    }
}
