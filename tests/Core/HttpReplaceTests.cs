using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Util;
using Xunit;

namespace CoreTests
{
    /// <summary>
    /// The shipped workspace\HttpReplaceConfig.json, read as HttpManager reads it, sends the
    /// program's URLs to the web-services stand-in (started here on a free port, which the file's
    /// URLs are moved to): the operation switches load from it.
    /// </summary>
    [Collection("Jalsavan web")]
    public class HttpReplaceTests
    {
        [Fact]
        public async Task ShippedOverrideReachesWebStandIn()
        {
            using (var web = new WebServer.WebServer())
            {
                var shipped = JsonHelper.ReadJsonFileData<List<ReplaceConfig>>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "HttpReplaceConfig.json"), out bool read);
                Assert.True(read);
                foreach (ReplaceConfig config in shipped)
                    config.NewUrlString = config.NewUrlString.Replace("127.0.0.1:9702", "127.0.0.1:" + web.Port);
                HttpManager.HttpReplaceConfig = shipped;

                await OperationManager.Getinstance().InitOperationUrl();
                OperationConfig hedge = await OperationManager.Getinstance().GetOperationConfig(FutureOperationType.IsShowHedge);

                Assert.Equal("1", hedge?.Value);
            }
        }
    }
}
