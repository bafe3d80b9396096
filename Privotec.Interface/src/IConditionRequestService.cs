/*
 * Offers conditional-order operations per broker account. Init takes login info and an address
 * list for an account, and GetInitedAccounts lists accounts. Create, query, cancel, delete,
 * modify, pause and start calls act on orders by order number, with variants for nested and
 * reposition orders, each asynchronous and returning a ResultInfo, some with a typed payload.
 * Events report order, reposition and trigger price changes, initialization, and each request and
 * response, and Dispose takes a single account.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;

namespace Privotec.Interface
{
    /// <summary>
    /// 条件单请求服务
    /// </summary>
    public interface IConditionRequestService
    {
        /// <summary>
        /// Raised with the account whose conditional order changed, so listeners can tell accounts
        /// apart.
        /// </summary>
        event Action<BrokerAccount, CondiRespOrder> ConditionOrderChanged;

        event Action<BrokerAccount, RepositionRspInfo> RePostionOrderChanged;

        /// <summary>
        /// Carries the account, a string and the new trigger price as a double.
        /// </summary>
        event Action<BrokerAccount, string, double> TriggerPriceChanged;

        event Action<BrokerAccount, CondiQryNestOrdersResult> OrderRelativeConditionCreated;

        event Action<BrokerAccount, bool> Inited;

        /// <summary>
        /// Requested and Responsed carry only the argument object, with no account.
        /// </summary>
        event Action<RequestArg> Requested;

        event Action<ResponseArg> Responsed;

        List<BrokerAccount> GetInitedAccounts();

        /// <summary>
        /// Returns a plain string rather than a ResultInfo, unlike the order operations below.
        /// </summary>
        Task<string> Init(CondiLoginReq loginInfo, List<string> addressList, BrokerAccount account);

        Task<ResultInfo> CreateAsync(BrokerAccount account, CondiCreateReq req, ParentOrder parentOrder);

        /// <summary>
        /// Creating nested orders takes several requests at once and returns a string payload in
        /// the result.
        /// </summary>
        Task<ResultInfo<string>> CreateNestAsync(BrokerAccount account, List<CondiCreateReq> listReq, ParentOrder parentOrder);

        Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(BrokerAccount account, CondiQueryReq req);

        /// <summary>
        /// Cancel, delete, pause, start and the modify calls take an optional ParentOrder that
        /// defaults to null, while both create calls require one.
        /// </summary>
        Task<ResultInfo> CancelAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null);

        Task<ResultInfo> DeleteAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null);

        Task<ResultInfo> ModifyAsync(BrokerAccount account, CondiModifyReq req, ParentOrder parentOrder = null);

        /// <summary>
        /// Takes a new request list together with the order number and a preceding order number.
        /// </summary>
        Task<ResultInfo> ModifyNestAsync(BrokerAccount account, List<CondiCreateReq> listReq, string orderNo, string preOrderNo, ParentOrder parentOrder = null);

        Task<ResultInfo> PauseAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null);

        Task<ResultInfo> StartAsync(BrokerAccount account, string orderNo, ParentOrder parentOrder = null);

        Task<ResultInfo<RepositionRspInfo>> CreateRepositionAsync(BrokerAccount account, RepositionOrderCreateReq req);

        /// <summary>
        /// Unlike its neighbours, this takes no account, only the request.
        /// </summary>
        Task<ResultInfo> CancelRepositionAsync(CancelRepositionOrderReq req);

        Task<ResultInfo<List<RepositionRspInfo>>> QueryRepositionOrderAsync(BrokerAccount account, QueryRepositionOrderReq req);

        Task<ResultInfo<List<CondiQryNestOrdersResult>>> QueryNestRelativeOrdersAsync(BrokerAccount account, CondiNestOrdersQueryReq req);

        /// <summary>
        /// Takes a previous order number, new requests and an order cancel request together in one
        /// call.
        /// </summary>
        Task<ResultInfo> NestRelativeOrderAlterPriceAsync(BrokerAccount account, string preOrderNo, List<CondiCreateReq> listReq, OrderCancelReq orderCancelReq, ParentOrder parentOrder = null);

        void Dispose(BrokerAccount account);
    }
}
