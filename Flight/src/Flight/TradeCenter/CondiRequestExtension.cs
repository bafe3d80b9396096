/*
 * Adapts the call forms used by condition-order callers to ICondiRequest. Each extension forwards
 * its request arguments to the matching ICondiRequest method. Most of them take a BrokerAccount
 * first and a second request argument. The four status changes (cancel, delete, pause, activate)
 * take no request object: StatusReq builds a CondiSetStatusReq from the order number and the
 * connection's current login.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Flight.Base;

namespace Flight.TradeCenter
{
    /// <summary>
    /// The forms in which the condition service (Product.Data.CondiRequest) calls a connection:
    /// each takes the account first (and the capture wrapper's repeated argument), and the
    /// status changes take the order number, sent as a CondiSetStatusReq with the connection's
    /// login.
    /// </summary>
    public static class CondiRequestExtension
    {
        /// <summary>
        /// Only req is passed on to ICondiRequest.CreateAsync.
        /// </summary>
        public static Task<ResultInfo<CondiRespOrder>> CreateAsync(this ICondiRequest request, BrokerAccount account, CondiCreateReq req, CondiCreateReq captured)
            => request.CreateAsync(req);

        /// <summary>
        /// Forwards the nested request list; the parent order is not part of the forwarded call.
        /// </summary>
        public static Task<ResultInfo<string>> CreateNestAsync(this ICondiRequest request, BrokerAccount account, List<CondiCreateReq> listReq, ParentOrder parentOrder)
            => request.CreateNestAsync(listReq);

        public static Task<ResultInfo<List<CondiRespOrder>>> QueryAsync(this ICondiRequest request, BrokerAccount account, CondiQueryReq req, CondiQueryReq captured)
            => request.QueryAsync(req);

        public static Task<ResultInfo<CondiRespOrder>> ModifyAsync(this ICondiRequest request, BrokerAccount account, CondiModifyReq req, CondiModifyReq captured)
            => request.ModifyAsync(req);

        /// <summary>
        /// orderNo and preOrderNo go through unchanged with the list.
        /// </summary>
        public static Task<ResultInfo<string>> ModifyNestAsync(this ICondiRequest request, BrokerAccount account, List<CondiCreateReq> listReq, string orderNo, string preOrderNo, ParentOrder parentOrder)
            => request.ModifyNestAsync(listReq, orderNo, preOrderNo);

        /// <summary>
        /// Uses the "cancel" action with the order number and the login fields.
        /// </summary>
        public static Task<ResultInfo<CondiRespOrder>> CancelAsync(this ICondiRequest request, BrokerAccount account, string orderNo, string captured)
            => request.CancelAsync(StatusReq(request, "cancel", orderNo));

        /// <summary>
        /// Uses the "delete" action; the result carries no order data.
        /// </summary>
        public static Task<ResultInfo> DeleteAsync(this ICondiRequest request, BrokerAccount account, string orderNo, string captured)
            => request.DeleteAsync(StatusReq(request, "delete", orderNo));

        public static Task<ResultInfo<CondiRespOrder>> PauseAsync(this ICondiRequest request, BrokerAccount account, string orderNo, string captured)
            => request.PauseAsync(StatusReq(request, "pause", orderNo));

        /// <summary>
        /// Start maps to the "activate" action, not "start".
        /// </summary>
        public static Task<ResultInfo<CondiRespOrder>> StartAsync(this ICondiRequest request, BrokerAccount account, string orderNo, string captured)
            => request.StartAsync(StatusReq(request, "activate", orderNo));

        public static Task<ResultInfo<RepositionRspInfo>> CreateRepositionAsync(this ICondiRequest request, BrokerAccount account, RepositionOrderCreateReq req, RepositionOrderCreateReq captured)
            => request.CreateRepositionOrderAsync(req);

        /// <summary>
        /// The only form here without an account; the request goes straight through.
        /// </summary>
        public static Task<ResultInfo<CancelRepositionOrderRsp>> CancelRepositionAsync(this ICondiRequest request, CancelRepositionOrderReq req)
            => request.CancelRepositionOrderAsync(req);

        public static Task<ResultInfo<List<RepositionRspInfo>>> QueryRepositionOrderAsync(this ICondiRequest request, BrokerAccount account, QueryRepositionOrderReq req, QueryRepositionOrderReq captured)
            => request.QueryRepositionOrderAsync(req);

        public static Task<ResultInfo<List<CondiQryNestOrdersResult>>> QueryNestRelativeOrdersAsync(this ICondiRequest request, BrokerAccount account, CondiNestOrdersQueryReq req, CondiNestOrdersQueryReq captured)
            => request.QueryNestRelativeOrderAsync(req);

        /// <summary>
        /// The cancel request travels with the new leg list so the price change is sent as one
        /// call.
        /// </summary>
        public static Task<ResultInfo<string>> NestRelativeOrderAlterPriceAsync(this ICondiRequest request, BrokerAccount account, string preOrderNo, List<CondiCreateReq> listReq, OrderCancelReq cancelReq, ParentOrder parentOrder)
            => request.NestOrderAlterPriceAsync(preOrderNo, listReq, cancelReq);

        /// <summary>
        /// Reads request.LoginInfo on each call, so the fields come from the login current at that
        /// moment; a null LoginInfo throws NullReferenceException here.
        /// </summary>
        private static CondiSetStatusReq StatusReq(ICondiRequest request, string action, string orderNo) => new CondiSetStatusReq
        {
            action = action,
            investor_id = request.LoginInfo.client_id,
            qsid = request.LoginInfo.qsid,
            wtid = request.LoginInfo.wtid,
            order_no = orderNo,
        };
    }
}
