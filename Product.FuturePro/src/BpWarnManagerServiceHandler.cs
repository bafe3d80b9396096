/*
 * Every member of the alert service interface, methods and events alike, is passed straight to one
 * proxy of the same interface that the data process serves, with nothing kept or changed on the
 * way. The only state is that proxy, made when the handler is constructed, so each handler
 * instance talks through its own proxy. Optional arguments carry this class's defaults only when a
 * caller holds the class type; through the interface, the interface's defaults apply.
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Interface.Rpc;

namespace Product.FuturePro
{
    /// <summary>
    /// Price alerts in a window process: the data process keeps and checks them; what they raise
    /// comes to the subscribers here.
    /// </summary>
    public class BpWarnManagerServiceHandler : IWarnManagerService
    {
        /// <summary>
        /// Made by the field initializer before any constructor body runs, with
        /// DataProcessService's default timeout of 3000 passed on to ServiceProxy.Create.
        /// </summary>
        private readonly IWarnManagerService _remote = DataProcessService.Get<IWarnManagerService>();

        /// <summary>
        /// When the caller omits warnType, the default is filled in here and WarnType.All is sent
        /// to the data process explicitly.
        /// </summary>
        public Task<List<WarnDataDto>> GetWarnDataListAsync(WarnType warnType = WarnType.All) => _remote.GetWarnDataListAsync(warnType);

        public Task<List<SecurityDto>> GetWarnSecurityList() => _remote.GetWarnSecurityList();

        public List<ResultDataDto> GetWarnResultDataList(WarnType warnType = WarnType.All) => _remote.GetWarnResultDataList(warnType);

        /// <summary>
        /// Both bell-status members forward the same two arguments; one returns a Task, the other
        /// returns the ImageType itself.
        /// </summary>
        public Task<ImageType> GetBellStatus(bool fromTitleBar = true, SecurityDto security = null) => _remote.GetBellStatus(fromTitleBar, security);

        public ImageType GetBellStatusSync(bool fromTitleBar = true, SecurityDto security = null) => _remote.GetBellStatusSync(fromTitleBar, security);

        public SecurityDto GetWarnSecurity(WarnType warnType) => _remote.GetWarnSecurity(warnType);

        public int GetAvaliableCount() => _remote.GetAvaliableCount();

        public Task<ResultInfo> AddNewWarn(WarnDataDto warnData, ImageType type = ImageType.Able) => _remote.AddNewWarn(warnData, type);

        public Task<ResultInfo<List<AddWarnResultDto>>> AddNewWarnList(List<WarnDataDto> warnDataList) => _remote.AddNewWarnList(warnDataList);

        public Task<ResultInfo> UpdateWarnData(WarnDataDto warnData) => _remote.UpdateWarnData(warnData);

        /// <summary>
        /// needPersistSave is forwarded as given; a caller who omits it sends true.
        /// </summary>
        public Task<ResultInfo> DeleteWarnData(WarnDataDto warnData, bool needPersistSave = true) => _remote.DeleteWarnData(warnData, needPersistSave);

        public Task<ResultInfo> DeleteWarnDataList(List<WarnDataDto> warnDataList) => _remote.DeleteWarnDataList(warnDataList);

        public void SetWarnSecurity(SecurityDto security) => _remote.SetWarnSecurity(security);

        public void HandleCloudWarnDataTriggered(CloudTriggerArgDto arg) => _remote.HandleCloudWarnDataTriggered(arg);

        public void SaveResultDataListToJson() => _remote.SaveResultDataListToJson();

        public Dictionary<WarnMode, bool> GetLastWarnModelMap() => _remote.GetLastWarnModelMap();

        public bool IsOverCountLimit(int addCount = 1) => _remote.IsOverCountLimit(addCount);

        public SecurityDto GetLastSetGlobalSecurity() => _remote.GetLastSetGlobalSecurity();

        public void ShowWarnWindow(OpenWarnWindowArg arg) => _remote.ShowWarnWindow(arg);

        /// <summary>
        /// These accessors attach the handler to the proxy's event, not to a field here, so a
        /// removal only takes effect through this same handler object and with the same delegate
        /// instance that was added.
        /// </summary>
        public event System.Action<AlertEventArgsDto> ResultTriggered { add => _remote.ResultTriggered += value; remove => _remote.ResultTriggered -= value; }

        public event System.Action<AlertEventArgsDto> AlertFlashingTriggered { add => _remote.AlertFlashingTriggered += value; remove => _remote.AlertFlashingTriggered -= value; }

        public event System.Action<WarnType> ResultReaded { add => _remote.ResultReaded += value; remove => _remote.ResultReaded -= value; }

        public event System.Action<WarnDataDto> LocalWarnAdd { add => _remote.LocalWarnAdd += value; remove => _remote.LocalWarnAdd -= value; }

        public event System.Action<WarnDataDto> LocalWarnUpdate { add => _remote.LocalWarnUpdate += value; remove => _remote.LocalWarnUpdate -= value; }

        public event System.Action<WarnDataDto> LocalWarnDelete { add => _remote.LocalWarnDelete += value; remove => _remote.LocalWarnDelete -= value; }

        public event System.Action<bool, WarnType> WarnDataListChanged { add => _remote.WarnDataListChanged += value; remove => _remote.WarnDataListChanged -= value; }

        public event System.Action<WarnDataDto, string> LocalWarnTriggered { add => _remote.LocalWarnTriggered += value; remove => _remote.LocalWarnTriggered -= value; }

        public event System.Action<CloudTriggerArgDto> CloudTriggered { add => _remote.CloudTriggered += value; remove => _remote.CloudTriggered -= value; }

        public event System.Action WarnResultDataChanged { add => _remote.WarnResultDataChanged += value; remove => _remote.WarnResultDataChanged -= value; }
    }
}
