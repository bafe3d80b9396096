using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.BusinessModule;
using Privotec.Core;
using Privotec.Util.IPC;
using Tests.FuturePro;
using Tests.Jalsavan;
using Xunit;

namespace Tests.Privotec
{
    /// <summary>
    /// A block's security list as BlockSecurityRequestManager fetches it in a window process
    /// (through AppService's quote handler and the data process, from the quote stand-in): the
    /// index-futures block is the CFFEX market's list; a rise sort is done on the client, over the
    /// securities' quotes, which puts a security without a rise last (the stand-in's market list
    /// puts it first in an ascending sort).
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class BlockSecurityListTests
    {
        private readonly FutureProDataProcessFixture _dataProcess;

        public BlockSecurityListTests(FutureProDataProcessFixture dataProcess)
        {
            _dataProcess = dataProcess;
        }

        [Fact]
        public async Task A_market_block_comes_back_sorted_by_a_field_the_client_sorts()
        {
            _dataProcess.QuoteServer.FeedTick(new Security("UIFF", "IF2512"), new Dictionary<QuoteField, object> { [QuoteFields.futures_rise_percentage] = double.NaN });
            _dataProcess.QuoteServer.FeedTick(new Security("UIFF", "IF2603"), new Dictionary<QuoteField, object> { [QuoteFields.futures_rise_percentage] = 1.2 });

            SortedSecurityReply reply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(Blocks.index_futures,
                new SortArgs(0, 0, SortOrder.Ascending, QuoteFields.futures_rise_percentage));

            Assert.False(reply.isTimeOut);
            Assert.Equal(new[] { "IF2603", "IF2512" }, reply.securities.Select(s => s.Code.ToString()));
            Assert.Equal(2, reply.total);
        }

        [Fact]
        public async Task A_block_whose_request_times_out_is_marked_so_with_an_empty_list()
        {
            var saved = IPCMessageDispatcher.DataAppPID;
            IPCMessageDispatcher.DataAppPID = int.MaxValue;
            try
            {
                SortedSecurityReply reply = await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(Blocks.index_futures,
                    new SortArgs(0, 0, SortOrder.Ascending, QuoteFields.futures_rise_percentage));

                Assert.True(reply.isTimeOut);
                Assert.Empty(reply.securities);
            }
            finally
            {
                IPCMessageDispatcher.DataAppPID = saved;
            }
        }
    }
}
