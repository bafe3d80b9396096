// Stand-in for the CTP managed trading API (Ctp.Core): one investor account the in-memory broker
// keeps: passwords, funds, the bank account it is signed with, and everything it has traded.
using System.Collections.Generic;

namespace Ctp.Core
{
    public class CtpInvestor
    {
        public string BrokerID;
        public string InvestorID;
        public string InvestorName;
        public string Password;
        /// <summary>The trading account password that bank transfers check; the login password unless changed.</summary>
        public string AccountPassword;
        public double PreBalance;
        public double Deposit;
        public double Withdraw;
        public double CloseProfit;
        public double Commission;
        public string BankID = "1";
        public string BankAccount;
        public string BankPassword;
        public double BankBalance;
        public string ConfirmDate;
        public string ConfirmTime;
        public readonly List<RtnOrderResponseData> Orders = new List<RtnOrderResponseData>();
        public readonly List<RtnTradeResponseData> Trades = new List<RtnTradeResponseData>();
        /// <summary>The commission of each trade and the realized profit of each closing trade, by TradeID.</summary>
        public readonly Dictionary<string, double> Fees = new Dictionary<string, double>();
        public readonly Dictionary<string, double> CloseProfits = new Dictionary<string, double>();
        public readonly List<InvestorPositionDetailResponseData> Details = new List<InvestorPositionDetailResponseData>();
        public readonly List<ExecOrderData> ExecOrders = new List<ExecOrderData>();
        public readonly List<ForQuoteField> ForQuotes = new List<ForQuoteField>();
        public readonly List<QryTransferSerialResponseData> Transfers = new List<QryTransferSerialResponseData>();
    }
}
