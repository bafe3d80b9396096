/*
 * Data shapes for the saved account file: a wrapper holding a nullable list of bound accounts,
 * whose string fields default to empty.
 */
using System.Collections.Generic;

namespace Flight.Sdk
{
    public class HistroyStockOptionBindAccountConfig
    {
        public List<StockOptionBindAccount>? SettingAccounts { get; set; }
    }


    public class StockOptionBindAccount
    {
        public int CounterID { get; set; }
        /// <summary>
        /// 期权资金账户
        /// </summary>
        public string StockOptionAccount { get; set; } = string.Empty;
        /// <summary>
        /// 股票账户
        /// </summary>
        public string StockAccount { get; set; } = string.Empty;
        /// <summary>
        ///公司代码
        /// </summary>
        public string CompanyID { get; set; } = string.Empty;
        /// <summary>
        /// While the account sits in the manager's list this holds encrypted text; the manager
        /// decrypts it only into copies it returns.
        /// </summary>
        public string Password { get; set; } = string.Empty;
    }
}
