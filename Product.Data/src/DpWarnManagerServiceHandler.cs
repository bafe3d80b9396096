/*
 * Adapts the SDK's static warning manager to the IWarnManagerService RPC interface. Outgoing SDK
 * models are turned into DTOs, and incoming DTOs are turned back into models. Queries call the
 * manager directly, while add, update and single delete are run on the WPF application dispatcher
 * and their nested task is awaited twice. The constructor subscribes to the manager's static
 * events, and each private handler raises the matching instance event with converted arguments, so
 * subscribers only see DTOs. An instance stays reachable from the manager for as long as those
 * static events hold its handlers.
 */
using Flight.Base;
using Google.Protobuf.WellKnownTypes;
using Privotec.Core;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk.Warn;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Product.Data
{
    public class DpWarnManagerServiceHandler: Privotec.Interface.Rpc.IWarnManagerService
    {
        /// <summary>
        /// Every instance adds its own set of handlers, so creating two instances makes each
        /// manager event reach subscribers once through each instance.
        /// </summary>
        public DpWarnManagerServiceHandler()
        {
            Privotec.Sdk.Warn.WarnManager.ResultReaded += WarnManager_ResultReaded;
            Privotec.Sdk.Warn.WarnManager.LocalWarnAdd += WarnManager_LocalWarnAdd;
            Privotec.Sdk.Warn.WarnManager.LocalWarnUpdate += WarnManager_LocalWarnUpdate;
            Privotec.Sdk.Warn.WarnManager.LocalWarnDelete += WarnManager_LocalWarnDelete;
            Privotec.Sdk.Warn.WarnManager.WarnDataListChanged += WarnManager_WarnDataListChanged;
            Privotec.Sdk.Warn.WarnManager.LocalWarnTriggered += WarnManager_LocalWarnTriggered;
            Privotec.Sdk.Warn.WarnManager.CloudTriggered += WarnManager_CloudTriggered;
            Privotec.Sdk.Warn.WarnManager.ResultTriggered += WarnManager_ResultTriggered;
            Privotec.Sdk.Warn.WarnManager.AlertFlashingTriggered += WarnManager_AlertFlashingTriggered;
            Privotec.Sdk.Warn.WarnManager.WarnResultDataChanged += WarnManager_WarnResultDataChanged;
        }

        /// <summary>
        /// With no argument, this asks for the AlertCenter list.
        /// </summary>
        public async Task<List<WarnDataDto>> GetWarnDataListAsync(WarnType warnType = WarnType.AlertCenter)
        {
            var result = await Privotec.Sdk.Warn.WarnManager.GetWarnDataListAsync(warnType);
            return result.ToDtoList();
        }
        /// <summary>
        /// The SDK call here is synchronous, so the returned task has already completed by the time
        /// the caller gets it.
        /// </summary>
        public async Task<List<SecurityDto>> GetWarnSecurityList()
        {
            var result = Privotec.Sdk.Warn.WarnManager.GetWarnSecurityList();
            return result.ToDtoList();
        }
        public List<ResultDataDto> GetWarnResultDataList(WarnType warnType = WarnType.AlertCenter)
        {
            var result = Privotec.Sdk.Warn.WarnManager.GetWarnResultDataList(warnType);
            return result.ToDtoList();
        }

        /// <summary>
        /// A null security stays null through the conditional call, so the manager gets no security
        /// to check against.
        /// </summary>
        public async Task<ImageType> GetBellStatus(bool fromTitleBar = true, SecurityDto security = null)
        {
            return await Privotec.Sdk.Warn.WarnManager.GetBellStatus(fromTitleBar, security?.ToModel());
        }

        public ImageType GetBellStatusSync(bool fromTitleBar = true, SecurityDto security = null)
        {
            return Privotec.Sdk.Warn.WarnManager.GetBellStatusSync(fromTitleBar, security?.ToModel());
        }

        public SecurityDto GetWarnSecurity(WarnType warnType)
        {
            return Privotec.Sdk.Warn.WarnManager.GetWarnSecurity(warnType).ToDto();
        }

        public int GetAvaliableCount()
        {
            return Privotec.Sdk.Warn.WarnManager.GetAvaliableCount();
        }

        public async Task<ResultInfo> AddNewWarn(WarnDataDto warnData, ImageType type = ImageType.None)
        {
            // InvokeAsync with an async lambda yields an operation whose result is the lambda's
            // own task. The first await gets that inner task once the lambda starts on the UI
            // thread, and the second waits for the manager's ResultInfo. Application.Current must
            // be set for this to run.
            return await await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                // The DTO is converted to a model inside the lambda, so the conversion also runs
                // on the dispatcher thread.
                return await Privotec.Sdk.Warn.WarnManager.AddNewWarn(warnData.ToModel(), type);
            });
        }

        public async Task<ResultInfo<List<AddWarnResultDto>>> AddNewWarnList(List<WarnDataDto> warnDataList)
        {
            // Unlike the single add, the list is converted on the caller's thread before it is
            // dispatched.
            var models = warnDataList.ToModelList();
            var resultData = await await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                return await Privotec.Sdk.Warn.WarnManager.AddNewWarnList(models);
            });

            // An error or a null Data both produce a result that carries the SDK's error number
            // and message, with null data.
            if (resultData.IsError || resultData.Data == null)
            {
                return new ResultInfo<List<AddWarnResultDto>>(resultData.ErrorNo, resultData.ErrorMsg, null);
            }

            // One DTO is built per SDK item in the same order, keeping the cloud id that was
            // assigned to each warning.
            var dtoList = new List<AddWarnResultDto>();
            foreach (var item in resultData.Data)
            {
                dtoList.Add(new AddWarnResultDto
                {
                    WarnData = item.WarnData.ToDto(),
                    CloudWarnId = item.CloudWarnId,
                });
            }
            // On success the SDK's own code and message are replaced by 0 and "ok".
            return new ResultInfo<List<AddWarnResultDto>>(0, "ok", dtoList);
        }

        public async Task<ResultInfo> UpdateWarnData(WarnDataDto warnData)
        {
            return await await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                return await Privotec.Sdk.Warn.WarnManager.UpdateWarnData(warnData.ToModel());
            });
        }

        public async Task<ResultInfo> DeleteWarnData(WarnDataDto warnData, bool needPersistSave = true)
        {
            return await await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                // needPersistSave is passed through unchanged and defaults to true.
                return await Privotec.Sdk.Warn.WarnManager.DeleteWarnData(warnData.ToModel(), needPersistSave);
            });
        }

        public async Task<ResultInfo> DeleteWarnDataList(List<WarnDataDto> warnDataList)
        {
            // This call is made on the caller's thread without going through the dispatcher,
            // unlike the single delete.
            return await Privotec.Sdk.Warn.WarnManager.DeleteWarnDataList(warnDataList.ToModelList()); ;
        }

        public void SetWarnSecurity(SecurityDto security)
        {
            // Passing null sends null to the manager, as in the bell status queries.
            Privotec.Sdk.Warn.WarnManager.SetWarnSecurity(security?.ToModel());
        }

        public void HandleCloudWarnDataTriggered(CloudTriggerArgDto arg)
        {
            Privotec.Sdk.Warn.WarnManager.HandleCloudWarnDataTriggered(arg.ToModel());
        }

        public void SaveResultDataListToJson()
        {
            Privotec.Sdk.Warn.WarnManager.SaveResultDataListToJson();
        }

        public Dictionary<WarnMode, bool> GetLastWarnModelMap()
        {
            return Privotec.Sdk.Warn.WarnManager.Last_WarnModeMap;
        }

        /// <summary>
        /// The default addCount of 1 checks whether a single extra warning would pass the limit.
        /// </summary>
        public bool IsOverCountLimit(int addCount = 1)
        {
            return Privotec.Sdk.Warn.WarnManager.IsOverCountLimit(addCount);
        }

        public SecurityDto GetLastSetGlobalSecurity()
        {
            return Privotec.Sdk.Warn.WarnManager.GetLastSetGlobalSecurity().ToDto();
        }

        /// <summary>
        /// These events carry the same signals as the manager's events, but with DTO arguments in
        /// place of SDK models.
        /// </summary>
        public event Action<WarnType> ResultReaded;
        public event Action<WarnDataDto> LocalWarnAdd;
        public event Action<WarnDataDto> LocalWarnUpdate;
        public event Action<WarnDataDto> LocalWarnDelete;
        public event Action<bool, WarnType> WarnDataListChanged;
        public event Action<WarnDataDto, string> LocalWarnTriggered;
        public event Action<CloudTriggerArgDto> CloudTriggered;
        public event Action<AlertEventArgsDto> ResultTriggered;
        public event Action<AlertEventArgsDto> AlertFlashingTriggered;
        public event Action WarnResultDataChanged;

        private void WarnManager_AlertFlashingTriggered(AlertEventArgs obj)
        {
            // Because of the null-conditional invoke, when no one is subscribed the argument is
            // not converted at all.
            AlertFlashingTriggered?.Invoke(obj.ToDto());
        }

        private void WarnManager_ResultTriggered(AlertEventArgs obj)
        {
            ResultTriggered?.Invoke(obj.ToDto());
        }

        private void WarnManager_CloudTriggered(CloudTriggerArg obj)
        {
            CloudTriggered?.Invoke(obj.ToDto());
        }

        private void WarnManager_LocalWarnTriggered(Privotec.Sdk.Warn.WarnDataModel arg1, string arg2)
        {
            // The string argument is passed on unchanged next to the converted warning.
            LocalWarnTriggered?.Invoke(arg1.ToDto(),arg2);
        }

        private void WarnManager_WarnDataListChanged(bool arg1, WarnType arg2)
        {
            // Both arguments are plain values and are forwarded without conversion.
            WarnDataListChanged?.Invoke(arg1,arg2);
        }

        private void WarnManager_LocalWarnDelete(Privotec.Sdk.Warn.WarnDataModel obj)
        {
            LocalWarnDelete?.Invoke(obj.ToDto());
        }

        private void WarnManager_LocalWarnUpdate(Privotec.Sdk.Warn.WarnDataModel obj)
        {
            LocalWarnUpdate?.Invoke(obj.ToDto());
        }

        private void WarnManager_LocalWarnAdd(Privotec.Sdk.Warn.WarnDataModel obj)
        {
            LocalWarnAdd?.Invoke(obj.ToDto());
        }

        private void WarnManager_ResultReaded(WarnType obj)
        {
            ResultReaded?.Invoke(obj);
        }

        private void WarnManager_WarnResultDataChanged()
        {
            WarnResultDataChanged?.Invoke();
        }

        public void ShowWarnWindow(OpenWarnWindowArg arg)
        {
            // The returned operation is not awaited, so this method returns before the window has
            // been shown.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                WarnManagementWindow.ShowWarnWindow(arg);
            });
        }   
    }
}
