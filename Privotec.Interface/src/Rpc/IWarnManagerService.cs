using Flight.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privotec.Interface.Rpc
{

    /// <summary>
    /// 预警服务
    /// </summary>
    public interface IWarnManagerService
    {
        /// <summary>
        /// 获取数据列表
        /// </summary>
        /// <param name="warnType">预警类型</param>
        /// <returns></returns>
        public Task<List<WarnDataDto>> GetWarnDataListAsync(WarnType warnType = WarnType.All);

        /// <summary>
        /// 获取证券列表
        /// </summary>
        /// <returns></returns>
        public Task<List<SecurityDto>> GetWarnSecurityList();

        /// <summary>
        /// 获取触发结果列表
        /// </summary>
        /// <param name="warnType">预警类型</param>
        public List<ResultDataDto> GetWarnResultDataList(WarnType warnType = WarnType.All);

        /// <summary>
        /// 异步查询全局闹钟状态
        /// </summary>
        /// <param name="fromTitleBar">是否为点击顶栏闹钟触发请求，作弄订阅判断</param>
        /// <param name="security">获取标的，为空获取全局标的</param>
        /// <returns></returns>
        Task<ImageType> GetBellStatus(bool fromTitleBar = true, SecurityDto security = null);

        /// <summary>
        /// 同步查询全局闹钟状态
        /// </summary>
        /// <param name="fromTitleBar">是否为点击顶栏闹钟触发请求，作弄订阅判断</param>
        /// <param name="security">获取标的，为空获取全局标的</param>
        /// <returns></returns>
        ImageType GetBellStatusSync(bool fromTitleBar = true, SecurityDto security = null);

        /// <summary>
        /// 通过预警类型获取标的物
        /// </summary>
        /// <param name="warnType">预警类型</param>
        /// <returns></returns>
        SecurityDto GetWarnSecurity(WarnType warnType);

        /// <summary>
        /// 获取可用计数
        /// </summary>
        /// <returns></returns>
        int GetAvaliableCount();

        /// <summary>
        /// 添加预警
        /// </summary>
        /// <param name="warnData">预警数据</param>
        /// <param name="type">工具栏图标</param>
        /// <returns>结果</returns>
        Task<ResultInfo> AddNewWarn(WarnDataDto warnData, ImageType type = ImageType.Able);

        /// <summary>
        /// 批量添加预警
        /// </summary>
        /// <param name="warnDataList">预警列表</param>
        /// <returns>结果</returns>
        Task<ResultInfo<List<AddWarnResultDto>>> AddNewWarnList(List<WarnDataDto> warnDataList);

        /// <summary>
        /// 更新预警
        /// </summary>
        /// <param name="warnData">预警数据</param>
        /// <returns>结果</returns>
        Task<ResultInfo> UpdateWarnData(WarnDataDto warnData);

        /// <summary>
        /// 删除预警
        /// </summary>
        /// <param name="warnData">预警数据</param>
        /// <param name="needPersistSave">是否主动保存结果列表</param>
        /// <returns>结果</returns>
        Task<ResultInfo> DeleteWarnData(WarnDataDto warnData, bool needPersistSave = true);

        /// <summary>
        /// 批量删除预警
        /// </summary>
        /// <param name="warnDataList">预警列表</param>
        /// <returns>结果</returns>
        Task<ResultInfo> DeleteWarnDataList(List<WarnDataDto> warnDataList);

        /// <summary>
        /// 设置全局标的
        /// </summary>
        /// <param name="security"></param>
        public void SetWarnSecurity(SecurityDto security);

        /// <summary>
        /// 处理云预警
        /// </summary>
        /// <param name="arg">云预警触发参数</param>
        public void HandleCloudWarnDataTriggered(CloudTriggerArgDto arg);

        /// <summary>
        /// 保存结果预警数据到本地
        /// </summary>
        public void SaveResultDataListToJson();

        /// <summary>
        /// 获取最近预警面板状态
        /// </summary>
        /// <returns></returns>
        public Dictionary<WarnMode, bool> GetLastWarnModelMap();

        /// <summary>
        /// 检查是否超过数量限制
        /// </summary>
        public bool IsOverCountLimit(int addCount = 1);

        /// <summary>
        /// 获取最后设置的全局标的 
        /// </summary>
        /// <returns></returns>
        public SecurityDto GetLastSetGlobalSecurity();

        /// <summary>
        /// 打开下单预警预警
        /// </summary>
        /// <param name="arg"></param>
        void ShowWarnWindow(OpenWarnWindowArg arg);

        /// <summary>
        /// 结果触发
        /// </summary>
        event System.Action<AlertEventArgsDto> ResultTriggered;
        /// <summary>
        /// 结果闪动
        /// </summary>
        event System.Action<AlertEventArgsDto> AlertFlashingTriggered;
        /// <summary>
        /// 阅读结果
        /// </summary>
        event System.Action<WarnType> ResultReaded;
        /// <summary>
        /// 本地预警添加
        /// </summary>
        event System.Action<WarnDataDto> LocalWarnAdd;
        /// <summary>
        /// 本地预警更新
        /// </summary>
        event System.Action<WarnDataDto> LocalWarnUpdate;
        /// <summary>
        /// 本地预警删除
        /// </summary>
        event System.Action<WarnDataDto> LocalWarnDelete;
        /// <summary>
        /// 预警列表变化
        /// </summary>
        event System.Action<bool, WarnType> WarnDataListChanged;
        /// <summary>
        /// 本地预警触发
        /// </summary>
        event System.Action<WarnDataDto, string> LocalWarnTriggered;
        /// <summary>
        /// 云预警触发
        /// </summary>
        event System.Action<CloudTriggerArgDto> CloudTriggered;
        /// <summary>
        /// 下单预警结果变更
        /// </summary>
        event System.Action WarnResultDataChanged;
    }
}
