using Flight.Base;
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 多屏方案配置接口
    /// </summary>
    public interface IMultiScreenProjectConfigService
    {
        /// <summary>
        /// 获取所有方案模型
        /// </summary>
        /// <returns></returns>
        List<MultiScreenProjectModel> GetAllProjects();


        /// <summary>
        /// 获取所有项目名称
        /// </summary>
        /// <returns></returns>
        List<string> GetAllProjectNames();

        /// <summary>
        /// 获取当前方案的项目配置
        /// </summary>
        /// <returns></returns>
        MultiScreenProjectModel GetCurrentProject();

        /// <summary>
        /// 保存项目模型
        /// </summary>
        /// <param name="projectModel"></param>
        /// <param name="projectDirName"></param>
        void SaveProjectModel(MultiScreenProjectModel projectModel, string projectDirName = null);


        /// <summary>
        /// 删除工程
        /// </summary>
        /// <param name="projectName"></param>
        void DeleteProject(string projectName);

        /// <summary>
        /// 重命名项目名称以及备注
        /// </summary>
        /// <param name="oldName">旧名称</param>
        /// <param name="name">新名称</param>
        /// <param name="remark">新备注</param>
        void RenameProjectModel(string oldName, string name, string remark);

        /// <summary>
        /// 复制工程
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="targetDirName"></param>
        void CopyProject(string sourceDirName, string targetDirName);

        /// <summary>
        /// 删除指定当前方案窗口内容
        /// </summary>
        /// <param name="windowId"></param>
        void DeleteCurrentProjectWindowConfig(string windowId);

        /// <summary>
        /// 克隆一个窗口内容
        /// </summary>
        /// <param name="parentWindowId">源窗口id</param>
        /// <param name="newWindowId">需要创建的新的窗口id</param>
        void CopyWindowConfig(string parentWindowId, string newWindowId);
    }
}
