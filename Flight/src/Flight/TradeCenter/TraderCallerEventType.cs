/*
 * Lists the kinds of events a trader caller raises, from order changes to forced liquidation.
 */
namespace Flight.TradeCenter;

public enum TraderCallerEventType{
    OnOrderChanged,
    OnTransactionChanged,
    OnError,
    HasInited,
    OnBankBrokerChanged,
    OnConnected,
    OnDisConnected,
    OnExecOrderChanged,
    Notify,
    Requested,
    Responsed,
    CoverLock,//强平
}
