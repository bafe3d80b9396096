/*
 * Checks from inside the data-process domain that each service interface resolves through
 * AppService.ServiceProvider to the class it should. ResolveAll signs a user in first, then walks
 * a table of interface-to-class-name pairs. It collects every mismatch or exception instead of
 * stopping at the first, and fails once with all of them in the message. The job runs through
 * DataProcessDomain.Run, so it sees the process ids and role that the domain's Runner set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Core.Auth.V1;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Xunit;

namespace ProductDataTests
{
    /// <summary>
    /// AppService in the data-process role: its registry builds (every name it registers
    /// resolves, or the static constructor throws), and once a user is signed in each service
    /// resolves to the class of its registered name. DpWindowManageServiceHandler is left out of
    /// the resolving: its fields are WPF windows, which Mono cannot load.
    /// </summary>
    public class DataProcessRegistrationTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public DataProcessRegistrationTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void EveryNameAppServiceRegistersResolvesInTheDataProcess() => _domain.Run(ResolveAll);

        /// <summary>
        /// Runs in the data-process domain; the loop checks every pair, so the dictionary's
        /// enumeration order does not matter.
        /// </summary>
        private static Task ResolveAll()
        {
            // Expected full type name per interface. ICodeDBManagerService and
            // ICodeDBAccessorService both expect CodeDBManager, and a few names lie outside
            // Product.Data (Product.FuturePro, Flight.Product, Privotec.Sdk), so the check
            // compares FullName strings rather than types.
            var registered = new Dictionary<Type, string>
            {
                [typeof(ITradeAccountService)] = "Product.Data.TradeAccountManager",
                [typeof(IOrderParentManagerService)] = "Product.Data.OrderParentManager",
                [typeof(ITradeGroupService)] = "Product.Data.TradeGroupManager",
                [typeof(ITradeCallerService)] = "Product.Data.DpTradeCallerHandler",
                [typeof(IGridStrategyManageService)] = "Product.Data.StrategyManager",
                [typeof(ITradeCallerManagerService)] = "Product.Data.TradeCallerManager",
                [typeof(IStockOptionTradeCallerManagerService)] = "Product.Data.StockOptionTradeCallerManager",
                [typeof(ITradeDataCenterService)] = "Product.Data.DpTradeDataCenterHandler",
                [typeof(IConditionRequestService)] = "Product.Data.CondiRequest",
                [typeof(IConditionSwitchService)] = "Product.Data.DpConditionSwitchHandler",
                [typeof(IConsoleEventService)] = "Product.Data.DpConsoleEventServiceHandler",
                [typeof(IUserRecordHistoryService)] = "Product.Data.DpUserRecordHistoryHandler",
                [typeof(ITradeLoginService)] = "Product.Data.DpTradeLoginServiceHandler",
                [typeof(IQuoteRequestHandler)] = "Product.Data.DpQuoteHandler",
                [typeof(ICancelOrderManagerService)] = "Product.Data.CancelOrderManager",
                [typeof(IMultiCondiOrderManagerService)] = "Product.Data.MultiCondiOrderManager",
                [typeof(ICondiOrderOpService)] = "Product.Data.CondiOrderOp",
                [typeof(IStopOrderOpService)] = "Product.Data.StopOrderOp",
                [typeof(IRepositionOrderOpService)] = "Product.Data.RepositionOrderOp",
                [typeof(ITradeEntryService)] = "Product.FuturePro.TradeEntryServiceHandler",
                [typeof(IConfigService)] = "Product.Data.ConfigService",
                [typeof(IConfigAccessor)] = "Product.Data.ConfigAccessor",
                [typeof(IProcessManageService)] = "Product.Data.DpProcessManageServiceHandler",
                [typeof(IMultiScreenProjectConfigService)] = "Product.Data.MultiScreenProjectConfig",
                [typeof(IAdOperationService)] = "Product.Data.AdOperationClass",
                [typeof(ISelfStockFun)] = "Product.Data.FuturesWatchList",
                [typeof(ISelfStockRpcService)] = "Product.Data.DpSelfStockRpcHandler",
                [typeof(IBlockStockFun)] = "Product.Data.BlockStock",
                [typeof(IBlockStockRpcService)] = "Product.Data.DpBlockStockRpcHandler",
                [typeof(IPositionStock)] = "Product.Data.DpPositionStockHandler",
                [typeof(IPositionStockRpcService)] = "Product.Data.DpPositionStockRpcHandler",
                [typeof(ICodeDBManagerService)] = "Product.Data.CodeDBManager",
                [typeof(ICodeDBAccessorService)] = "Product.Data.CodeDBManager",
                [typeof(IWarnManagerService)] = "Product.Data.DpWarnManagerServiceHandler",
                [typeof(IConditionInteractHelperService)] = "Flight.Product.ConditionInteractHelper",
                [typeof(IFlightCacheService)] = "Product.Data.DpFlightCacheHandler",
                [typeof(IFutureOrderHelperService)] = "Product.Data.FutureOrderHelper",
                [typeof(ITradeLockManagerService)] = "Flight.Product.TradeLockManager",
                [typeof(IMarketIniService)] = "Product.Data.DpMarketIniHandler",
                [typeof(IStockLinkService)] = "Product.Data.DpStockLinkHandler",
                [typeof(IQuoteReplayService)] = "Privotec.Sdk.QuoteReplay.QuoteReplayManager",
                [typeof(IStopInteractHelpersService)] = "Flight.Product.StopInteractHelper",
            };
            // The token is set before anything resolves, since the class summary ties resolving to
            // a signed-in user; it stays set in this domain after the job ends.
            NewProtocol.CurrentToken = new AuthTokenV1 { Info = new AuthSessionInfo("userid=u013&account=dpnames", 0, "", "dpnames", "") };
            // Gathers every failure so that one run reports all wrong mappings together.
            var wrong = new List<string>();
            foreach (var pair in registered)
            {
                try
                {
                    // A null service yields a null name; it never equals a registered name, so it
                    // is reported as the interface name followed by an empty value.
                    var name = AppService.ServiceProvider.GetService(pair.Key)?.GetType().FullName;
                    // Example: if IConfigService resolved to some other class, the line would read
                    // "IConfigService: " followed by that class's full name.
                    if (name != pair.Value) wrong.Add($"{pair.Key.Name}: {name}");
                }
                catch (Exception e)
                {
                    // Resolving can throw, for example from a failing constructor;
                    // GetBaseException reaches the innermost exception, so wrappers such as
                    // TargetInvocationException do not hide the real message.
                    wrong.Add($"{pair.Key.Name}: {e.GetType().Name} {e.GetBaseException().Message}");
                }
            }
            // Fails with one line per wrong mapping, joined by newlines.
            Assert.True(wrong.Count == 0, string.Join("\n", wrong));
            // The body is synchronous; the completed task fits Run's Func<Task> parameter.
            return Task.CompletedTask;
        }
    }
}
