/*
 * Defines the contract for a condition-order backend. Init authenticates and connects, then the
 * async methods create, query, modify, pause, start, cancel and delete orders, each returning a
 * ResultInfo, while two events report triggered and changed orders. It extends IDisposable so the
 * connection can be released.
 */
using Flight.Base;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Flight.Sdk.Condition
{
    //条件单请求类型
    public enum CondiRequestType{ 
        QuoteStation,
        TransMid,
        SDK
    }
    public interface ICondiRequest : IDisposable
    {
        CondiRequestType RequestType { get; set; }// 请求类型
        /// <summary>
        /// In RequestQuoteStation an empty string means success and any other text is an error
        /// message for the user.
        /// </summary>
        Task<string> Init(CondiLoginReq loginInfo, bool isTest = false);

        Task<ResultInfo> CreateAsync(CondiCreateReq req);
        Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(CondiQueryReq req);
        Task<ResultInfo> CancelAsync(CondiSetStatusReq req);
        Task<ResultInfo> DeleteAsync(CondiSetStatusReq req);
        Task<ResultInfo> ModifyAsync(CondiModifyReq req);
        Task<ResultInfo> PauseAsync(CondiSetStatusReq req);
        Task<ResultInfo> StartAsync(CondiSetStatusReq req);

        Task<ResultInfo> CreateMultipleAsync(List<CondiCreateReq> listReq);
        #region 事件       
        event Action<TriggerOrderInfo> ConditionTriggered;
        event Action<ChangedOrderInfo> ConditionChanged;
        #endregion
    }



}
