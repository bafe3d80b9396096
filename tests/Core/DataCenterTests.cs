using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using Xunit;

namespace CoreTests
{
    /// <summary>
    /// The platform login (AuthCenter) and the data centre's quote session, snapshot and
    /// subscription against the quote and auth server stand-in, as the login box joins them:
    /// the token from AuthCenter.AuthAsync becomes DataCenter.UserToken, then TryStartAsync.
    /// </summary>
    public class DataCenterTests : IClassFixture<QuoteServerFixture>
    {
        private static readonly Security Rebar = new Security("UCFS", "rb2605");
        private static readonly Security Copper = new Security("UCFS", "cu2602");
        private readonly QuoteServerFixture _fixture;

        public DataCenterTests(QuoteServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// DataCenter.Current is one shared instance, so each call overwrites the same UserToken
        /// and restarts the same data centre.
        /// </summary>
        private static async Task<AuthTokenV1> LoginAsync()
        {
            AuthTokenV1 token = await AuthCenter.AuthAsync("demo", "demo123");
            DataCenter.Current.UserToken = token;
            Assert.True(await DataCenter.Current.TryStartAsync());
            return token;
        }

        [Fact]
        public async Task PlatformLoginGivesTokenAndOpensQuoteSession()
        {
            AuthTokenV1 token = await LoginAsync();

            Assert.False(token.AuthPublicKey.IsBad || token.Info.IsBad || token.AuthPassport.IsBad);
            Assert.Equal("10001", token.Info.UserID);
            // The passport's signvalid value must parse exactly as a ten-digit year, month, day
            // and hour stamp.
            Assert.True(DateTime.TryParseExact(token.AuthPassport.GetValue("signvalid", ""), "yyyyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
            Assert.False(token.AuthPassport.IsLevel2);
            Assert.True(DataCenter.Current.IsM_hqMainOnlined && DataCenter.Current.IsM_hqViceOnlined);
        }

        [Fact]
        public async Task WrongPasswordAndForgedSessionAreRefused()
        {
            // A wrong password still returns a token: its public-key part is good while the info
            // and passport parts are bad, with error code -1.
            AuthTokenV1 token = await AuthCenter.AuthAsync("demo", "wrong");

            Assert.False(token.AuthPublicKey.IsBad);
            Assert.True(token.Info.IsBad);
            Assert.Equal(-1, token.Info.ErrorCode);
            Assert.True(token.AuthPassport.IsBad);

            // A separate session on the first server group, logged in with a made-up session id,
            // apart from the data centre's own sessions; it must fail with -101 and leave no
            // connected endpoint.
            var session = new DataSession(DataCenter.Current.ServerGroupsV2[0]);
            DataSessionLoginResult login = await session.LoginAsync("userid=10001&sessionid=forged");
            Assert.False(login.IsSuccess);
            Assert.Equal(-101, login.ErrorCode);
            Assert.Null(session.ConnectedEndPoint);
        }

        private async Task<DataResponseV2> FeedUntilPushed(DataPushJob job, Security security, double latest)
        {
            // TrySetResult is used because several fed ticks can each trigger a push, and only the
            // first should complete the task; SetResult would throw on the second.
            var pushed = new TaskCompletionSource<DataResponseV2>();
            Action<DataPushJob, DataResponse> handler = (j, response) => pushed.TrySetResult((DataResponseV2)response);
            job.Pushed += handler;
            // Up to 50 rounds of feeding and waiting 100 ms each bound the wait at about five
            // seconds.
            for (int i = 0; i < 50 && !pushed.Task.IsCompleted; i++)
            {
                _fixture.Server.FeedTick(security, new Dictionary<QuoteField, object> { [QuoteFields.latest] = latest });
                await Task.WhenAny(pushed.Task, Task.Delay(100));
            }
            // The handler is removed before the assert, so a failed wait leaves nothing attached
            // to the job.
            job.Pushed -= handler;
            Assert.True(pushed.Task.IsCompleted);
            // Result does not block here, since the assert above has checked that the task
            // completed.
            return pushed.Task.Result;
        }

        [Fact]
        public async Task SnapshotThenSubscriptionPushesFedTick()
        {
            await LoginAsync();

            IEnumerable<DataResponseV2> snapshot = await DataCenter.Current.RequestRealtimeV2(Rebar, new List<QuoteField> { QuoteFields.latest, QuoteFields.security_name });
            // RealtimeReplyData groups the snapshot records by security, each keyed by field.
            Dictionary<Field, object> values = new RealtimeReplyData(snapshot).data[Rebar];
            Assert.Equal(3650.0, values[QuoteFields.latest]);
            Assert.Equal("螺纹钢2605", values[QuoteFields.security_name]);

            DataPushJob job = DataCenter.Current.SubscribeRealtimeV2(Rebar, new List<QuoteField> { QuoteFields.latest });
            DataResponseV2 push = await FeedUntilPushed(job, Rebar, 3655.0);
            job.Stop();

            // AsPushChanged lists, per security, the fields this push changed.
            Assert.Contains(QuoteFields.latest, push.AsPushChanged()[Rebar]);
            Assert.Equal(3655.0, push.Records.Single()[QuoteFields.latest]);
        }

        [Fact]
        public async Task LostSessionsLogInAgainAndSubscriptionPushesAgain()
        {
            await LoginAsync();
            DataPushJob job = DataCenter.Current.SubscribeRealtimeV2(Copper, new List<QuoteField> { QuoteFields.latest });
            await FeedUntilPushed(job, Copper, 78430.0);
            var offline = new TaskCompletionSource<bool>();
            var online = new TaskCompletionSource<bool>();
            Action onOffline = () => offline.TrySetResult(true), onOnline = () => online.TrySetResult(true);
            // Both handlers and the session monitor are in place before the connections drop, so
            // neither event can fire unobserved.
            DataCenter.Current.Offlined += onOffline;
            DataCenter.Current.Onlined += onOnline;
            DataCenter.Current.StartSessionMonitor();

            _fixture.Server.DropConnections();
            // WhenAny only bounds the waits at five and ten seconds and never throws on timeout;
            // the assert below decides.
            await Task.WhenAny(offline.Task, Task.Delay(5000));
            await Task.WhenAny(online.Task, Task.Delay(10000));
            DataCenter.Current.Offlined -= onOffline;
            DataCenter.Current.Onlined -= onOnline;

            Assert.True(offline.Task.IsCompleted && online.Task.IsCompleted);
            Assert.True(DataCenter.Current.IsM_hqMainOnlined);
            // 78440 differs from the 78430 fed before the drop, so this value can only come from a
            // tick fed after the session came back.
            Assert.Equal(78440.0, (await FeedUntilPushed(job, Copper, 78440.0)).Records.Single()[QuoteFields.latest]);
            job.Stop();
        }
    }
}
