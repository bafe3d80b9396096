using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Api.Web.JalsavanCloud;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// The user's blocks (Product.Data's BlockStock, as AppService resolves IBlockStockFun in the data
    /// process): a block added, securities added, moved and put on top, each change saved to the
    /// user's file, and read back, still pending upload, by a store built again (as after a restart);
    /// an upload the cloud does not take leaves the edits pending.
    /// </summary>
    public class BlockStockTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public BlockStockTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        private static readonly Security Rebar = new Security("UCFS", "rb2605"), Copper = new Security("UCFS", "cu2602"), Coil = new Security("UCFS", "hc2605");

        /// <summary>The store as the data process resolves it, for the user signed in when it was first resolved.</summary>
        private static IBlockStockFun Blocks()
        {
            if (NewProtocol.CurrentToken == null)
            {
                string account = "bs" + Guid.NewGuid().ToString("N").Substring(0, 8);
                NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("account=" + account, 0, "", account, "") };
            }
            return AppService.GetService<IBlockStockFun>();
        }

        [Fact]
        public void SecuritiesAddedAndMovedAreSavedAndReadBack() => _domain.Run(BlocksJob);

        private static Task BlocksJob()
        {
            var blocks = Blocks();
            blocks.AddBlock("Metals", 233);
            blocks.AddSecuritiesToBlock(233, new List<Security> { Rebar, Copper, Coil });
            blocks.MoveSecurityAfter(233, Copper, Rebar);
            Assert.Equal(new[] { Copper, Rebar, Coil }, blocks.GetBlockSecurities(233));
            blocks.ChangeSecuritiesToTop(233, new List<Security> { Coil });

            var reloaded = (IBlockStockFun)Activator.CreateInstance(Type.GetType("Product.Data.BlockStock, Product.Data", true));
            var metals = reloaded.Getblocklist().Single(b => b.id == 233);
            Assert.Equal("Metals", metals.name);
            Assert.Equal(new[] { Coil, Copper, Rebar }, metals.securities);
            Assert.True(metals.IsChanged);
            return Task.CompletedTask;
        }

        [Fact]
        public void AnUploadTheCloudDoesNotTakeLeavesTheEditsPending() => _domain.Run(RefusedJob);

        private static async Task RefusedJob()
        {
            var blocks = Blocks();
            blocks.AddBlock("Night", 234);
            blocks.AddSecuritiesToBlock(234, new List<Security> { Rebar });
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            AccountStorage.StorageUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/storage";
            probe.Stop();

            await blocks.UploadRequestCloud();

            Assert.True(blocks.Getblocklist().Single(b => b.id == 234).IsChanged);
            var reloaded = (IBlockStockFun)Activator.CreateInstance(Type.GetType("Product.Data.BlockStock, Product.Data", true));
            Assert.True(reloaded.Getblocklist().Single(b => b.id == 234).IsChanged);
        }
    }
}
