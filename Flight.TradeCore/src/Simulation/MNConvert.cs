using System.Collections.Generic;
using Flight.Base;
using Privotec.Util;

namespace Flight.TradeCore.Simulation
{
    /// <summary>
    /// SimTradeAdapter (v1)'s reading of the simulation counter's replies. A reply value and each
    /// row item are "key=value" pairs (joined by '&amp;' in a value; a row arrives already split
    /// at ','), under the keys SimTradeConvert reads, which does the mapping.
    /// </summary>
    public static class MNConvert
    {
        private static Dictionary<string, string> ToDictionary(IEnumerable<string> items)
        {
            var dic = new Dictionary<string, string>();
            foreach (var item in items)
            {
                int index = item.IndexOf('=');
                if (index > 0)
                {
                    dic[item.Substring(0, index).Trim()] = item.Substring(index + 1);
                }
            }
            return dic;
        }

        /// <summary>
        /// A value is refused when it is empty or carries a non-zero "error_no"; its "error_info"
        /// is the reason.
        /// </summary>
        public static bool CheckValue(string value, out Dictionary<string, string> dic, out string reason)
        {
            dic = ToDictionary((value ?? string.Empty).Split('&'));
            reason = string.Empty;
            if (string.IsNullOrWhiteSpace(value))
            {
                reason = "模拟交易-应答为空";
                return false;
            }
            if (dic.TryGetValue("error_no", out var errorNo) && errorNo != "0")
            {
                dic.TryGetValue("error_info", out reason);
                return false;
            }
            return true;
        }

        public static ResultInfo<AssetInfo> GetAssetInfo(Dictionary<string, string> dic)
        {
            return new ResultInfo<AssetInfo>(0, "OK", SimTradeConvert.GetAssetInfo(dic));
        }

        public static double GetBankBalance(string value) { return SimTradeConvert.GetBankBalance(value); }

        public static PositionInfo GetPosition(string[] row) { return SimTradeConvert.GetPosition(ToDictionary(row)); }

        public static OrderInfo GetOrderInfo(string[] row) { return SimTradeConvert.GetOrderInfo(ToDictionary(row)); }

        public static TransactionInfo GetTradeInfo(string[] row) { return SimTradeConvert.GetTradeInfo(ToDictionary(row)); }

        /// <summary>
        /// A contract row also carries its commission: "commission_rate" by money and
        /// "commission" by volume.
        /// </summary>
        public static ContractInfoEx GetContractInfo(string[] row)
        {
            var dic = ToDictionary(row);
            return new ContractInfoEx
            {
                ContractInfo = SimTradeConvert.GetContractInfo(dic),
                CommisionRate = dic["commission_rate"].ToDouble(),
                Commision = dic["commission"].ToDouble()
            };
        }

        public static ContractBank GetContractBank(string[] row) { return SimTradeConvert.GetContractBank(ToDictionary(row)); }

        public static TransferSerial GetTransfer(string[] row) { return SimTradeConvert.GetTransfer(ToDictionary(row)); }

        /// <summary>
        /// The counter's code for the order's instrument (CZCE codes in their three-digit form).
        /// </summary>
        public static string ToDisplayCode(SendOrderArg arg) { return SimTradeConvert.GetSymbol(arg.Symbol, arg.Exchange); }

        /// <summary>
        /// The side code; the offset goes separately (ToOffset).
        /// </summary>
        public static string ToOrderSide(OrderSide orderSide, Offset offset) { return SimTradeConvert.ToOrderSide(orderSide); }

        public static int ToOffset(Offset offset) { return SimTradeConvert.ToOffset(offset); }
    }
}
