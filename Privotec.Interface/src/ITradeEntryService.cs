using Flight.API;
using Flight.Base;
namespace Privotec.Interface
{
    /// <summary>
    /// 交易客户端接口
    /// </summary>
    public interface ITradeEntryService
    {
        /// <summary>
        /// 开启期货免密框架
        /// </summary>
        /// <param name="startType"></param>
        /// <param name="companyName"></param>
        void ShowFuturewMainWindow(StartType startType = StartType.NormalMode, string companyName = null);

        /// <summary>
        /// 带登录窗口发送消息
        /// </summary>
        /// <param name="startType"></param>
        /// <param name="msgType"></param>
        /// <param name="msg"></param>
        void SendMessageWithLogin(StartType startType, MsgType msgType, string msg);

        /// <summary>
        /// 打开策略管理窗口
        /// </summary>
        void ShowStrategyManagementWindow(TabPage page = TabPage.SmartOrder);

        /// <summary>
        /// 打开多账户登入管理
        /// </summary>
        void ShowMultiAccoutWindow();

        /// <summary>
        /// 快速登入
        /// </summary>
        void ShowMultiAddAccoutWindow();

        /// <summary>
        /// 退出账户
        /// </summary>
        /// <param name="startType"></param>
        void ExitAccount(StartType startType = StartType.TraderStation);

        /// <summary>
        /// 打开菜单
        /// </summary>
        /// <param name="startType"></param>
        /// <param name="windowType"></param>
        /// <param name="isNeedConfirmWindow"></param>
        void OpenFutureFuncMenu(StartType startType, WindowType windowType = WindowType.FuncPageGroup, bool isNeedConfirmWindow = false);

        /// <summary>
        /// 价差询去
        /// </summary>
        void ShowArbitrageOrderWindow(string security = null);

        /// <summary>
        /// DIY设置
        /// </summary>
        /// <param name="gotoStrategySetting">是否调整到策略设置</param>
        void ShowDiySettingWindow(bool gotoStrategySetting = false);



        #region 股指期权
        #region 股指期权

        /// <summary>
        /// Stock option versions of ExitAccount and OpenFutureFuncMenu, with the same default
        /// values.
        /// </summary>
        void StockOptionExitAccount(StartType startType = StartType.TraderStation);
        void OpenStockOptionFuncMenu(StartType startType, WindowType windowType = WindowType.FuncPageGroup, bool isNeedConfirmWindow = false);

        #endregion
        #endregion
    }
}
