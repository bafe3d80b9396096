namespace Flight.TradeCenter.DataCenter
{
    public class DataCenterManger 
    {
        public static OrderDataCenter OrderCenter;
        public static PositionDataCenter PositionCenter;
        public static AssetDataCenter AssestCenter;
        public static TransactionDataCenter TradeCenter;

        /// <summary>
        /// OrderCenter must exist before AssestCenter is built, because the AssetDataCenter
        /// constructor subscribes to its order events.
        /// </summary>
        static DataCenterManger()
        {
            OrderCenter = new OrderDataCenter();
            PositionCenter = new PositionDataCenter();
            AssestCenter = new AssetDataCenter();
            TradeCenter = new TransactionDataCenter();
        }

        public static void Register(ITradeCaller caller)
        {
            // The returned tasks are not awaited. Registration starts each centre's init query and
            // returns before any of them finishes.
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
        public static void Close()
        {
            // Only the position centre is disposed on close.
            PositionCenter?.Dispose();
        }
    }
}
