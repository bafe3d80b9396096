/*
 * Constants binding each reply category of the simulation counter to the shared SimTradeFunc
 * values. Being const, they are copied into referencing code when it compiles, so code built
 * against other values must be rebuilt to see a change.
 */
namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// The function numbers SimTradeAdapter (v1) reads from the simulation counter's replies: the
    /// same numbers SimTradeFunc names for SimTradeAdapter2.
    /// </summary>
    public static class FuncID
    {
        public const int FID_LOGIN = SimTradeFunc.LOGIN;
        public const int FID_QRYASSET = SimTradeFunc.QUERY_ASSERT;
        public const int FID_QRYORDER = SimTradeFunc.QUERY_ORDER;
        public const int FID_QRYTRADE = SimTradeFunc.QUERY_TRADE;
        public const int FID_QRYPOSITION = SimTradeFunc.QUERY_POSITION;
        public const int FID_QRYMARGINRATE = SimTradeFunc.QUERY_MARGIN_RATE;
        public const int FID_QRYCONTRACT = SimTradeFunc.QUERY_INSTRUMENT;
        public const int FID_QRYBANK = SimTradeFunc.QUERY_CONTRACT_BANK;
        public const int FID_QRYTRANSFER = SimTradeFunc.QUERY_TRANSFERSERIAL;
        public const int FID_QRYBANKBALANCE = SimTradeFunc.QUERY_BANK_ACCOUNT_MONEY;
        /// <summary>
        /// Bank-to-broker is the transfer from bank to futures account; broker-to-bank is the
        /// reverse.
        /// </summary>
        public const int FID_BANKTOBROKER = SimTradeFunc.FROM_BANK_TO_FUTURES;
        public const int FID_BROKERTOBANK = SimTradeFunc.FROM_FUTURES_TO_BANK;
        public const int FID_SENDORDER = SimTradeFunc.ORDER_INSERT;
        public const int FID_CANCELORDER = SimTradeFunc.ORDER_CANCEL;
    }
}
