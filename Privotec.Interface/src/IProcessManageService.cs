using Flight.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface
{
    /// <summary>
    /// 进程管理service接口
    /// </summary>
    public interface IProcessManageService
    {
        #region 多开业务功能

        /// <summary>
        /// 启动多个窗口app进程
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        Task<ResultInfo<int>> LaunchBuApp(LaunchAppArg arg);

        /// <summary>
        /// 添加窗口相关数据
        /// </summary>
        void AddWindowData(MultiScreenWindowModel windowModel);

        /// <summary>
        /// 获取所有窗口配置
        /// </summary>
        /// <returns></returns>
        List<MultiScreenWindowModel> GetAllWindowModels();


        /// <summary>
        /// 窗口被销毁时调用
        /// </summary>
        /// <param name="windowId"></param>
        void RemoveWindowData(string windowId);
        #endregion
    }
}
