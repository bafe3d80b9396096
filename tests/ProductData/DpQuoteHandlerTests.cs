/*
 * Drives the data process's quote handler end to end: QuoteJob starts the quote server fixture,
 * authenticates, starts DataCenter, then resolves the handler through AppService. It checks a
 * one-off request, a subscribed tick, a push raised by job ID, and the unsubscribe. NextPush is
 * the shared helper that repeatedly triggers a push and waits for the job's Pushed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CoreTests;
using Jalsavan.Sdk;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The data process's quote handler, as AppService resolves it in the data process,
    /// forwarding requests and subscriptions to the data centre logged in at the quote stand-in.
    /// </summary>
    public class DpQuoteHandlerTests : IClassFixture<DataProcessDomain>
    {
        private static readonly Security Rebar = new Security("UCFS", "rb2605");
        private readonly DataProcessDomain _domain;

        public DpQuoteHandlerTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        /// <summary>
        /// Calls raise up to 30 times, 100 ms apart (about 3 s in all), until Pushed fires; returns
        /// the first response, or null if none arrived.
        /// </summary>
        private static async Task<DataResponse> NextPush(DataPushJob job, Action raise)
        {
            var pushed = new TaskCompletionSource<DataResponse>();
            // TrySetResult keeps only the first push; later ones are ignored.
            Action<DataPushJob, DataResponse> handler = (j, response) => pushed.TrySetResult(response);
            job.Pushed += handler;
            for (int i = 0; i < 30 && !pushed.Task.IsCompleted; i++)
            {
                raise();
                await Task.WhenAny(pushed.Task, Task.Delay(100));
            }
            // Detaches before returning so a later call does not share this completion source.
            job.Pushed -= handler;
            return pushed.Task.IsCompleted ? pushed.Task.Result : null;
        }

        [Fact]
        public void RequestSubscriptionRaisedPushAndUnsubscribe() => _domain.Run(QuoteJob);

        private static async Task QuoteJob()
        {
            using var fixture = new QuoteServerFixture();
            DataCenter.Current.UserToken = await AuthCenter.AuthAsync("demo", "demo123");
            Assert.True(await DataCenter.Current.TryStartAsync());
            IQuoteRequestHandler handler = AppService.GetService<IQuoteRequestHandler>();

            DataResponseV2 reply = await handler.RequestV2Async($"id={DataCenterExtension.RealtimeRequestId}&market=UCFS&codelist=rb2605&datatype={QuoteFields.latest.FieldID}");
            // Wraps the single reply in RealtimeReplyData so the value can be looked up by
            // security and field.
            Assert.Equal(3650.0, new RealtimeReplyData(new[] { reply }).data[Rebar][QuoteFields.latest]);

            DataPushJob job = await handler.SubscribeV2Async($"id=10001&market=UCFS&codelist=rb2605&datatype={QuoteFields.latest.FieldID},{QuoteFields.full_code.FieldID}");
            var fed = (DataResponseV2)await NextPush(job, () => fixture.Server.FeedTick(Rebar, new Dictionary<QuoteField, object> { [QuoteFields.latest] = 3661.0 }));
            Assert.Equal(3661.0, fed.Records.Single()[QuoteFields.latest]);

            // a push raised by its ID reaches the job; after the unsubscribe it no longer does
            var raised = new DataResponseV2 { Text = "raised" };
            Assert.Same(raised, await NextPush(job, () => handler.RaisePushJob(job.ID, raised)));
            await handler.UnSubscribeQuote(job.ID);
            // After the unsubscribe, a raise by the same ID no longer reaches the job, so NextPush
            // spends all 30 tries and returns null.
            Assert.Null(await NextPush(job, () => handler.RaisePushJob(job.ID, raised)));
            // A second unsubscribe and a raise for an unknown ID run only to show that neither
            // throws.
            await handler.UnSubscribeQuote(job.ID);
            handler.RaisePushJob("unknown", raised);
        }
    }
}
