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
        private readonly QuoteServerFixture _fixture;

        public DataCenterTests(QuoteServerFixture fixture)
        {
            _fixture = fixture;
        }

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
            Assert.True(DateTime.TryParseExact(token.AuthPassport.GetValue("signvalid", ""), "yyyyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
            Assert.False(token.AuthPassport.IsLevel2);
            Assert.True(DataCenter.Current.IsM_hqMainOnlined && DataCenter.Current.IsM_hqViceOnlined);
        }

        [Fact]
        public async Task WrongPasswordAndForgedSessionAreRefused()
        {
            AuthTokenV1 token = await AuthCenter.AuthAsync("demo", "wrong");

            Assert.False(token.AuthPublicKey.IsBad);
            Assert.True(token.Info.IsBad);
            Assert.Equal(-1, token.Info.ErrorCode);
            Assert.True(token.AuthPassport.IsBad);

            var session = new DataSession(DataCenter.Current.ServerGroupsV2[0]);
            DataSessionLoginResult login = await session.LoginAsync("userid=10001&sessionid=forged");
            Assert.False(login.IsSuccess);
            Assert.Equal(-101, login.ErrorCode);
            Assert.Null(session.ConnectedEndPoint);
        }

        [Fact]
        public async Task SnapshotThenSubscriptionPushesFedTick()
        {
            await LoginAsync();

            IEnumerable<DataResponseV2> snapshot = await DataCenter.Current.RequestRealtimeV2(Rebar, new List<QuoteField> { QuoteFields.latest, QuoteFields.security_name });
            Dictionary<Field, object> values = new RealtimeReplyData(snapshot).data[Rebar];
            Assert.Equal(3650.0, values[QuoteFields.latest]);
            Assert.Equal("螺纹钢2605", values[QuoteFields.security_name]);

            DataPushJob job = DataCenter.Current.SubscribeRealtimeV2(Rebar, new List<QuoteField> { QuoteFields.latest });
            var pushed = new TaskCompletionSource<DataResponseV2>();
            job.Pushed += (j, response) => pushed.TrySetResult((DataResponseV2)response);
            for (int i = 0; i < 50 && !pushed.Task.IsCompleted; i++)
            {
                _fixture.Server.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3655.0 });
                await Task.WhenAny(pushed.Task, Task.Delay(100));
            }
            job.Stop();

            Assert.True(pushed.Task.IsCompleted);
            Dictionary<Security, List<Field>> changed = pushed.Task.Result.AsPushChanged();
            Assert.Contains(QuoteFields.latest, changed[Rebar]);
            Assert.Equal(3655.0, pushed.Task.Result.Records.Single()[QuoteFields.latest]);
        }
    }
}
