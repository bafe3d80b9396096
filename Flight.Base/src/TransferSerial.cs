/*
 * Holds one bank–broker transfer record: its kind, bank, amount, platform serial, time, status,
 * and error number and message.
 */
namespace Flight.Base
{
    using System;

    /// <summary>
    /// 银期转账流水
    /// </summary>
    public class TransferSerial
    {
        public TransferType TransferType { get; set; }

        public string BankID { get; set; }

        public string BankName { get; set; }

        public string BankAccount { get; set; }

        public double TradeAmount { get; set; }

        /// <summary>
        /// 平台流水号
        /// </summary>
        public string PlateSerialID { get; set; }

        public DateTime TradeTime { get; set; }

        /// <summary>
        /// The counters' differing state names share values here, so Success and Accepted compare
        /// equal.
        /// </summary>
        public EntrustStatus EntrustStatus { get; set; }

        public int ErrorNo { get; set; }

        public string ErrorMsg { get; set; }
    }
}
