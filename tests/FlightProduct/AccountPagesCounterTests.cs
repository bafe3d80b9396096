/*
 * Sends the settlement, password and bank-transfer counter requests of one logged-in trade caller
 * to a broker served in-process on a fixed loopback address. All three tests share the lazily
 * built caller, so they also share the investor's state on the broker. A password change or
 * transfer made in one test stays visible to the others. Only the first test to touch Caller pays
 * for the login.
 */
using FlightTests;
using System;
using System.Linq;
using System.Threading;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The counter calls of the settlement, password and bank-transfer pages (HisSettlementWidget,
    /// SettlementConfirmWindow, MotifyPwdDetailWidget, BankToFutureWidget, TransferSerialWidget),
    /// which go through ITradeCallerService to the account's trade caller, against the CTP stand-in.
    /// </summary>
    public class AccountPagesCounterTests
    {
        /// <summary>
        /// The password test looks up the broker again by this same address (CtpBroker.Find), so
        /// the stored password it reads is this broker's.
        /// </summary>
        private const string Address = "tcp://127.0.0.1:41311";

        /// <summary>One logged-in account for the three pages, signed with its bank.</summary>
        private static readonly Lazy<TradeCaller> Caller = new Lazy<TradeCaller>(() => LoggedIn("8811"));

        /// <summary>
        /// Serves the broker, adds the investor with 500000 funds and the bank details the transfer
        /// test must match, then logs in with "pw". The test fails with the counter's message
        /// unless ErrorNo is 0.
        /// </summary>
        private static TradeCaller LoggedIn(string investor)
        {
            var broker = CtpBroker.Serve(Address);
            var account = broker.AddInvestor("9999", investor, "pw", 500000);
            account.BankAccount = "6222000011112222";
            account.BankPassword = "123456";
            account.BankBalance = 10000;
            var caller = CtpLogin.Caller(Address, new BrokerAccount("C1", 1, investor), "pw");
            // Init is blocked on, so a caller is returned only after its login has answered, and
            // every test receives a logged-in caller.
            var login = caller.Init().Result;
            Assert.True(login.ErrorNo == 0, login.ErrorMsg);
            return caller;
        }

        [Fact]
        public void StatementIsReadThenConfirmed()
        {
            var caller = Caller.Value;
            var statement = caller.GetSettlementInfo(new GetSettlementInfoArg { TradingDay = int.Parse(DateTime.Today.ToString("yyyyMMdd")) }).Result;
            Assert.False(statement.IsError);
            Assert.Contains("客户号 Client ID：  8811", statement.Data);

            // Before confirmation the confirm query answers -1. After SettlementInfoConfirm
            // succeeds it answers 0.
            Assert.Equal(-1, caller.GetSettlementInfoConfirm().Result.Data);
            Assert.False(caller.SettlementInfoConfirm().Result.IsError);
            Assert.Equal(0, caller.GetSettlementInfoConfirm().Result.Data);
        }

        [Fact]
        public void PasswordChangesOnlyFromTheRightOldOne()
        {
            var caller = Caller.Value;
            var refused = caller.ModifyFundAccountPassword(new ModifyPasswordArg { OldPassword = "wrong", NewPassword = "pw2" }).Result;
            Assert.True(refused.IsError);
            Assert.Contains("原口令不匹配", refused.ErrorMsg);

            // "pw" matches the investor's password, so the broker's stored record changes to
            // "pw2".
            Assert.False(caller.ModifyUserPassword(new ModifyPasswordArg { OldPassword = "pw", NewPassword = "pw2" }).Result.IsError);
            Assert.Equal("pw2", CtpBroker.Find(Address).Investors.Values.First(i => i.InvestorID == "8811").Password);
        }

        [Fact]
        public void BankToFuturesTransferShowsInTheSerialAndAWrongBankPasswordIsRefused()
        {
            var caller = Caller.Value;
            // 000000 differs from the 123456 set in LoggedIn, so the first request is refused. The
            // same argument with the right password then goes through.
            var transfer = new BankBrokerTransferArg { BankID = "1", BankAccount = "6222000011112222", BankPassword = "000000", FundPassword = "pw", TradeAmount = 2500 };
            var refused = caller.ReqBankToBroker(transfer).Result;
            Assert.True(refused.IsError);
            Assert.Contains("银行密码错误", refused.ErrorMsg);

            transfer.BankPassword = "123456";
            Assert.False(caller.ReqBankToBroker(transfer).Result.IsError);
            // The serial is polled for up to 5000 ms because the transfer may show up only after
            // the request has returned. Data may be null until then, hence the ?. and the == true.
            Assert.True(SpinWait.SpinUntil(() => caller.GetTransferSerial(new GetTransferSerialArg { BankID = "1" }).Result.Data?.Any(t => t.TradeAmount == 2500) == true, 5000));
        }
    }
}
