/*
 * Holds a single static instance of each data centre and passes register, unregister and refresh
 * calls to all four, always in the same order. The static constructor creates OrderCenter first,
 * which AssetDataCenter's constructor needs because it subscribes to OrderCenter's event.
 */
namespace Flight.TradeCenter.DataCenter
{
    using ITradeCaller = Privotec.Interface.ITradeCaller;
    public class DataCenterManger 
    {
        public static OrderDataCenter OrderCenter;
        public static PositionDataCenter PositionCenter;
        public static AssetDataCenter AssestCenter;
        public static TransactionDataCenter TradeCenter;

        static DataCenterManger()
        {
            OrderCenter = new OrderDataCenter();
            PositionCenter = new PositionDataCenter();
            AssestCenter = new AssetDataCenter();
            TradeCenter = new TransactionDataCenter();
        }

        public static void Register(ITradeCaller caller)
        {
            // The Register calls are not awaited here, so AssestCenter's init request may still be
            // running when this method returns.
            OrderCenter.Register(caller);
            PositionCenter.Register(caller);
            AssestCenter.Register(caller);
            TradeCenter.Register(caller);
        }

        public static void UnRegister(ITradeCaller caller)
        {
            OrderCenter.UnRegister(caller);
            PositionCenter.UnRegister(caller);
            AssestCenter.UnRegister(caller);
            TradeCenter.UnRegister(caller);
        }
        /// <summary>
        /// Asks every centre to query the caller's account again, as when the account in use
        /// changes. The requests are not awaited.
        /// </summary>
        public static void RefreshData(ITradeCaller caller, string source)
        {
            var account = caller.BrokerAccount;
            _ = OrderCenter.Request(account, source);
            _ = PositionCenter.Request(account, source);
            _ = AssestCenter.Request(account, source);
            _ = TradeCenter.Request(account, source);
        }

        public static void Close()
        {
            // Only PositionCenter is disposed.
            PositionCenter?.Dispose();
        }
    }
}
