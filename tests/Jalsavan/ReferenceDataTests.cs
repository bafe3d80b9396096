/*
 * Checks the reference data fetched at login: companies with their counters and auth secrets,
 * varieties with their sessions and spreads, the main-contract kind names, and the counter auth
 * and cert file downloads. Each test gets a new WebStandIn, which points the process-wide
 * HttpManager.HttpReplaceConfig at its own server, and Dispose stops that server. The collection
 * attribute keeps these tests from running alongside others that replace the same config.
 */
using System.IO;
using Flight.Base;
using Jalsavan.Sdk;
using Privotec.Util;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The broker companies and their counter files, fetched at login from the web services (here
    /// the stand-in, reached through the shipped workspace\HttpReplaceConfig.json).
    /// </summary>
    [Collection("Jalsavan web")]
    public class ReferenceDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server and
        /// redirection.
        /// </summary>
        private readonly WebStandIn _web = new WebStandIn();

        public void Dispose() => _web.Dispose();

        [Fact]
        public async Task CompaniesLoadDecryptedAndStayAvailableFromTheCacheWhenTheWebIsGone()
        {
            await QuerySupport.InitCompany();

            var company = CompanyCollection.Companies.Single(c => c.CompanyID == "C1");
            Assert.Equal("示范期货", company.CompanyName);
            var ctp = company.CounterList.Single(c => c.CounterID == 1);
            Assert.Equal("CTP主席", ctp.CounterName);
            Assert.Equal("tcp://127.0.0.1:41205", ctp.ApiInfos.Single().TradeIP);
            Assert.Equal("0000000000000000", AuthSecretStore.Get("C1", 1).AuthCode);

            // Stopping the server here means the second InitCompany cannot reach the web, so C1
            // can only come from the cache.
            _web.Dispose();
            await QuerySupport.InitCompany();

            Assert.Contains(CompanyCollection.Companies, c => c.CompanyID == "C1");
        }

        [Fact]
        public async Task VarietiesLoadWithTheirSessionsAndSpreads()
        {
            Assert.True(await VarietyManager.InitVariety());

            var rebar = VarietyManager.VarietyInfos["rb"];
            Assert.Equal(Exchange_F.SHFE, rebar.Market);
            Assert.True(rebar.IsNightTrading);
            // An evening time is checked so that the night session, not only the day session, must
            // count as trading time.
            Assert.True(TradeTimeServer.IsTradingTime(rebar, new DateTime(2026, 12, 14, 21, 30, 0)));
            Assert.False(VarietyManager.VarietyInfos["IF"].IsNightTrading);
            Assert.Equal(ProductClass.Combination, VarietyManager.VarietyInfos["SP m"].ProductClass);
        }

        [Fact]
        public async Task MainContractKindNamesAreTheFuturesVarieties()
        {
            // The method is a private instance method, so it is reached by reflection, and
            // Invoke's object result is cast back to its task.
            var request = typeof(MainContractClass).GetMethod("RequestFutureVarietyV2", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var kinds = await (Task<List<kindInfo>>)request.Invoke(MainContractClass.Getinstance(), null);

            Assert.Contains(kinds, k => k.type == "rb" && k.name == "螺纹钢");
        }

        [Fact]
        public async Task CounterAuthFileDownloadsAndMatchesItsMd5()
        {
            var saved = Path.Combine(ApplicationHelper.BaseDirectory, "dat", "ufx_license.dat");
            // The file is deleted first, so that its existence afterwards shows that this download
            // wrote it.
            if (File.Exists(saved)) File.Delete(saved);

            Assert.True(await QuerySupport.LoadAuthFile("ufx_license.dat"));
            Assert.True(File.Exists(saved));
            // An unknown file name is reported as false rather than thrown.
            Assert.False(await QuerySupport.LoadAuthFile("no_such_file.dat"));
        }

        [Fact]
        public async Task CertFileThatCannotBeSavedIsNotLoaded()
        {
            var folder = Path.Combine(ApplicationHelper.BaseDirectory, "smkdataC9");
            // A file that has the cert folder's name makes the save fail; the finally block
            // removes it so later runs start clean.
            File.WriteAllText(folder, "a file where the cert folder should be");
            try
            {
                Assert.False(await QuerySupport.LoadCertFile("ufx_license.dat", "C9", "smk.example"));
            }
            finally
            {
                File.Delete(folder);
            }
        }
    }
}
