using FlightTests;
using System;
using System.Linq;
using Ctp.Core;
using Flight.Base;
using Flight.TradeCenter;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The certificate page (TradeCertQueryWidget): the account's SM certificates queried, delayed
    /// and revoked through its trade caller (CTP on an "smk" front, whose login carries the PIN),
    /// against the CTP stand-in and the certificate SDK stand-in of stubs/TradeNative.
    /// </summary>
    public class CertificateQueryTests
    {
        private static TradeCaller LoggedIn(string address, string investor)
        {
            CtpBroker.Serve(address).AddInvestor("9999", investor, "pw", 100000);
            var caller = CtpLogin.Caller(address, new BrokerAccount("C1", 1, investor), "pw");
            // The PIN has to be set before Init, since Init sends the login that carries it.
            caller.AdapterCfg.PIN = "135790";
            var login = caller.Init().Result;
            Assert.True(login.ErrorNo == 0, login.ErrorMsg);
            return caller;
        }

        [Fact]
        public void TheCertificateShowsItsValidityIsDelayedAYearAndRevoked()
        {
            var caller = LoggedIn("smk://127.0.0.1:41331:1", "8831");
            Assert.False(caller.CertEnroll().Result.IsError);

            var cert = caller.CertQuery().Result.Data.Single();
            Assert.True(cert.IsCurrent);
            Assert.Equal(DateTime.Today, cert.CertStartTime.Date);
            Assert.Equal(DateTime.Today.AddDays(365), cert.CertExpireTime.Date);

            Assert.False(caller.CertDelay().Result.IsError);
            // One delay moves the expiry a further year: enrolled today, it expires at today plus
            // 365, and after the delay at today plus 730.
            Assert.Equal(DateTime.Today.AddDays(730), caller.CertQuery().Result.Data.Single().CertExpireTime.Date);

            // An unknown ID is refused and leaves the real certificate in place, so the next
            // revoke still has it to remove.
            Assert.True(caller.CertRevoke("no-such-cert").Result.IsError);
            Assert.False(caller.CertRevoke(cert.CertID).Result.IsError);
            Assert.Empty(caller.CertQuery().Result.Data);
        }

        [Fact]
        public void AnAccountOnAPlainFrontHasNoCertificatesToQuery()
        {
            // This test uses its own port and investor, different from the other test's.
            var caller = LoggedIn("tcp://127.0.0.1:41332", "8832");

            var result = caller.CertQuery().Result;
            Assert.True(result.IsError);
            Assert.Null(result.Data);
        }
    }
}
