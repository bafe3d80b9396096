/*
 * Builds one process-wide dependency injection container when AppService is first used, and hands
 * out services from it through GetService<T> and three shortcut properties. The static constructor
 * compares the current process id with IPCMessageDispatcher.DataAppPID and picks one of two
 * registration sets. In the matching process, interfaces are bound to concrete types looked up by
 * assembly-qualified name. In any other process, many of the same interfaces are bound to
 * ServiceProxy objects that talk over IPC with ProtoBuf, and the rest to local types from
 * Product.FuturePro. Both paths then add the common registrations, and every registration is a
 * singleton.
 */
using System;
using System.Diagnostics;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Util.IPC;
using Microsoft.Extensions.DependencyInjection;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Every member is static, so the static constructor runs before the first access to any of
    /// them. The process-id check therefore runs once, and the branch it picks holds for the life
    /// of the process.
    /// </summary>
    public class AppService
    {
        /// <summary>
        /// Format string whose {0} takes a bare type name. For example, "TradeAccountManager"
        /// yields "Product.Data.TradeAccountManager, Product.Data": a namespace-qualified type
        /// followed by the assembly name. That is the form Type.GetType needs to find a type
        /// outside the calling assembly.
        /// </summary>
        private static string ProductDataAssemblyName;

        /// <summary>
        /// Same pattern for types in the Product.FuturePro assembly. It is used by the non-matching
        /// branch and for ITradeEntryService in the matching one.
        /// </summary>
        private static string ProductFutureProAssemblyName;

        /// <summary>
        /// Same pattern for the Flight.Product assembly, whose types are registered in the matching
        /// branch and in the common set.
        /// </summary>
        private static string FlightProductAssemblyName;

        /// <summary>
        /// Same pattern, but the namespace ends in QuoteReplay, so only types under that namespace
        /// of Privotec.Sdk can be named through it.
        /// </summary>
        private static string PrivotecSdkAssemblyName;

        /// <summary>
        /// Set once at the end of the static constructor and never reassigned, so all callers share
        /// one container and its singletons.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; private set; }

        static AppService()
        {
            // These assignments must stay ahead of the Register calls below, which pass the fields
            // to string.Format. A null format string makes string.Format throw
            // ArgumentNullException inside the static constructor.
            ProductDataAssemblyName = "Product.Data.{0}, Product.Data";
            ProductFutureProAssemblyName = "Product.FuturePro.{0}, Product.FuturePro";
            FlightProductAssemblyName = "Flight.Product.{0}, Flight.Product";
            PrivotecSdkAssemblyName = "Privotec.Sdk.QuoteReplay.{0}, Privotec.Sdk";

            var serviceCollection = new ServiceCollection();
            // Exactly one of the two branch methods runs. Both register mostly the same interface
            // set, so code resolving those interfaces gets a local type in one process and a proxy
            // or a differently named handler in the other.
            if(IPCMessageDispatcher.DataAppPID == Process.GetCurrentProcess().Id)
            {
                RegisterDpHandler(serviceCollection);
            }
            else
            {
                RegisterBpHandler(serviceCollection);
            }
            // The common set is added after the branch registrations. If it ever registered an
            // interface a branch already added, GetService would return this later registration.
            RegisterCommonHandler(serviceCollection);

            // Building the provider does not create the services. Each singleton is constructed,
            // or its factory lambda run, the first time it is resolved, and that instance is
            // reused afterwards.
            ServiceProvider = serviceCollection.BuildServiceProvider();
        }

        /// <summary>
        /// Binds each interface to a concrete type found by name, mostly in Product.Data.
        /// Type.GetType with a string returns null for a type it cannot find, and AddSingleton
        /// rejects a null implementation type with ArgumentNullException. Because this runs in the
        /// static constructor, any such failure surfaces as a TypeInitializationException on every
        /// later use of AppService.
        /// </summary>
        private static void RegisterDpHandler(IServiceCollection services)
        {
            services.AddSingleton(typeof(ITradeAccountService), Type.GetType(string.Format(ProductDataAssemblyName, "TradeAccountManager")));
            services.AddSingleton(typeof(IOrderParentManagerService), Type.GetType(string.Format(ProductDataAssemblyName, "OrderParentManager")));
            services.AddSingleton(typeof(ITradeGroupService), Type.GetType(string.Format(ProductDataAssemblyName, "TradeGroupManager")));
            services.AddSingleton(typeof(ITradeCallerService), Type.GetType(string.Format(ProductDataAssemblyName, "DpTradeCallerHandler")));
            services.AddSingleton(typeof(IGridStrategyManageService), Type.GetType(string.Format(ProductDataAssemblyName, "StrategyManager")));
            services.AddSingleton(typeof(ITradeCallerManagerService), Type.GetType(string.Format(ProductDataAssemblyName, "TradeCallerManager")));
            services.AddSingleton(typeof(IStockOptionTradeCallerManagerService), Type.GetType(string.Format(ProductDataAssemblyName, "StockOptionTradeCallerManager")));
            services.AddSingleton(typeof(ITradeDataCenterService), Type.GetType(string.Format(ProductDataAssemblyName, "DpTradeDataCenterHandler")));
            services.AddSingleton(typeof(IConditionRequestService), Type.GetType(string.Format(ProductDataAssemblyName, "CondiRequest")));
            services.AddSingleton(typeof(IConditionSwitchService), Type.GetType(string.Format(ProductDataAssemblyName, "DpConditionSwitchHandler")));
            services.AddSingleton(typeof(IConsoleEventService), Type.GetType(string.Format(ProductDataAssemblyName, "DpConsoleEventServiceHandler")));
            services.AddSingleton(typeof(IUserRecordHistoryService), Type.GetType(string.Format(ProductDataAssemblyName, "DpUserRecordHistoryHandler")));
            services.AddSingleton(typeof(ITradeLoginService), Type.GetType(string.Format(ProductDataAssemblyName, "DpTradeLoginServiceHandler")));
            services.AddSingleton(typeof(IQuoteRequestHandler), Type.GetType(string.Format(ProductDataAssemblyName, "DpQuoteHandler")));
            services.AddSingleton(typeof(ICancelOrderManagerService), Type.GetType(string.Format(ProductDataAssemblyName, "CancelOrderManager")));
            services.AddSingleton(typeof(IMultiCondiOrderManagerService), Type.GetType(string.Format(ProductDataAssemblyName, "MultiCondiOrderManager")));
            services.AddSingleton(typeof(ICondiOrderOpService), Type.GetType(string.Format(ProductDataAssemblyName, "CondiOrderOp")));
            services.AddSingleton(typeof(IStopOrderOpService), Type.GetType(string.Format(ProductDataAssemblyName, "StopOrderOp")));
            services.AddSingleton(typeof(IRepositionOrderOpService), Type.GetType(string.Format(ProductDataAssemblyName, "RepositionOrderOp")));
            // The only registration in this method that comes from Product.FuturePro rather than
            // Product.Data.
            services.AddSingleton(typeof(ITradeEntryService), Type.GetType(string.Format(ProductFutureProAssemblyName, "TradeEntryServiceHandler")));
            services.AddSingleton(typeof(IConfigService), Type.GetType(string.Format(ProductDataAssemblyName, "ConfigService")));
            services.AddSingleton(typeof(IConfigAccessor), Type.GetType(string.Format(ProductDataAssemblyName, "ConfigAccessor")));
            services.AddSingleton(typeof(IProcessManageService), Type.GetType(string.Format(ProductDataAssemblyName, "DpProcessManageServiceHandler")));
            services.AddSingleton(typeof(IMultiScreenProjectConfigService), Type.GetType(string.Format(ProductDataAssemblyName, "MultiScreenProjectConfig")));
            services.AddSingleton(typeof(IAdOperationService), Type.GetType(string.Format(ProductDataAssemblyName, "AdOperationClass")));
            services.AddSingleton(typeof(ISelfStockFun), Type.GetType(string.Format(ProductDataAssemblyName, "FuturesWatchList")));
            services.AddSingleton(typeof(ISelfStockRpcService), Type.GetType(string.Format(ProductDataAssemblyName, "DpSelfStockRpcHandler")));
            services.AddSingleton(typeof(IBlockStockFun), Type.GetType(string.Format(ProductDataAssemblyName, "BlockStock")));
            services.AddSingleton(typeof(IBlockStockRpcService), Type.GetType(string.Format(ProductDataAssemblyName, "DpBlockStockRpcHandler")));
            services.AddSingleton(typeof(IPositionStock), Type.GetType(string.Format(ProductDataAssemblyName, "DpPositionStockHandler")));
            services.AddSingleton(typeof(IPositionStockRpcService), Type.GetType(string.Format(ProductDataAssemblyName, "DpPositionStockRpcHandler")));
            // The type name CodeDBManager appears twice, once for each of two interfaces. Each
            // type-based registration keeps its own singleton, so ICodeDBManagerService and
            // ICodeDBAccessorService resolve to two separate CodeDBManager objects.
            services.AddSingleton(typeof(ICodeDBManagerService), Type.GetType(string.Format(ProductDataAssemblyName, "CodeDBManager")));
            services.AddSingleton(typeof(ICodeDBAccessorService), Type.GetType(string.Format(ProductDataAssemblyName, "CodeDBManager")));
            services.AddSingleton(typeof (IWarnManagerService), Type.GetType(string.Format(ProductDataAssemblyName, "DpWarnManagerServiceHandler")));
            services.AddSingleton(typeof(IWindowManageService), Type.GetType(string.Format(ProductDataAssemblyName, "DpWindowManageServiceHandler")));
            // ConditionInteractHelper, and TradeLockManager below, are loaded from Flight.Product.
            // The other branch reaches both interfaces through proxies instead.
            services.AddSingleton(typeof(IConditionInteractHelperService), Type.GetType(string.Format(FlightProductAssemblyName, "ConditionInteractHelper")));
            services.AddSingleton(typeof(IFlightCacheService), Type.GetType(string.Format(ProductDataAssemblyName, "DpFlightCacheHandler")));
            services.AddSingleton(typeof(IFutureOrderHelperService), Type.GetType(string.Format(ProductDataAssemblyName, "FutureOrderHelper")));
            services.AddSingleton(typeof(ITradeLockManagerService), Type.GetType(string.Format(FlightProductAssemblyName, "TradeLockManager")));
            services.AddSingleton(typeof(IMarketIniService), Type.GetType(string.Format(ProductDataAssemblyName, "DpMarketIniHandler")));
            services.AddSingleton(typeof(IStockLinkService), Type.GetType(string.Format(ProductDataAssemblyName, "DpStockLinkHandler")));
        }

        /// <summary>
        /// Mixes two kinds of binding. Some interfaces get local handler types from
        /// Product.FuturePro by name. The rest get a factory lambda that builds a ServiceProxy,
        /// keyed by the interface's assembly-qualified name and passed IPCDataType.ProtoBuf and an
        /// integer. A factory runs only when its interface is first resolved, so no proxy is
        /// created at registration time, and the sp argument is not used.
        /// </summary>
        private static void RegisterBpHandler(IServiceCollection services)
        {
            services.AddSingleton(typeof(ITradeAccountService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpTradeAccountManagerHandler")));
            services.AddSingleton<IOrderParentManagerService>(sp =>
            {
                // Most proxies receive 3000 as the last argument. The exceptions are
                // ITradeCallerService with 6000 and ITradeLoginService with 30000.
                return ServiceProxy<IOrderParentManagerService>.Create(typeof(IOrderParentManagerService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<ITradeGroupService>(sp =>
            {
                return ServiceProxy<ITradeGroupService>.Create(typeof(ITradeGroupService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<ITradeCallerService>(sp =>
            {
                // This proxy receives 6000 rather than the 3000 most others receive.
                return ServiceProxy<ITradeCallerService>.Create(typeof(ITradeCallerService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 6000);
            });
            services.AddSingleton<IGridStrategyManageService>(sp =>
            {
                return ServiceProxy<IGridStrategyManageService>.Create(typeof(IGridStrategyManageService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton(typeof(ITradeCallerManagerService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpTradeCallerManagerHandler")));
            services.AddSingleton(typeof(IStockOptionTradeCallerManagerService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpStockOptionTradeCallerManagerHandler")));
            services.AddSingleton(typeof(ITradeDataCenterService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpTradeDataCenterHandler")));
            services.AddSingleton<IConditionRequestService>(sp =>
            {
                return ServiceProxy<IConditionRequestService>.Create(typeof(IConditionRequestService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IConditionSwitchService>(sp =>
            {
                return ServiceProxy<IConditionSwitchService>.Create(typeof(IConditionSwitchService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton(typeof(ITradeEntryService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpTradeEntryServiceHandler")));
            services.AddSingleton<IConsoleEventService>(sp =>
            {
                return ServiceProxy<IConsoleEventService>.Create(typeof(IConsoleEventService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IUserRecordHistoryService>(sp =>
            {
                return ServiceProxy<IUserRecordHistoryService>.Create(typeof(IUserRecordHistoryService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<ITradeLoginService>(sp =>
            {
                // This proxy receives 30000, the largest value passed to any proxy here.
                return ServiceProxy<ITradeLoginService>.Create(typeof(ITradeLoginService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 30000);
            });
            services.AddSingleton(typeof(IQuoteRequestHandler), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpQuoteHandler")));
            services.AddSingleton<ICancelOrderManagerService>(sp =>
            {
                return ServiceProxy<ICancelOrderManagerService>.Create(typeof(ICancelOrderManagerService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IMultiCondiOrderManagerService>(sp =>
            {
                return ServiceProxy<IMultiCondiOrderManagerService>.Create(typeof(IMultiCondiOrderManagerService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<ICondiOrderOpService>(sp =>
            {
                return ServiceProxy<ICondiOrderOpService>.Create(typeof(ICondiOrderOpService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IStopOrderOpService>(sp =>
            {
                return ServiceProxy<IStopOrderOpService>.Create(typeof(IStopOrderOpService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IRepositionOrderOpService>(sp =>
            {
                return ServiceProxy<IRepositionOrderOpService>.Create(typeof(IRepositionOrderOpService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IConfigService>(sp =>
            {
                return ServiceProxy<IConfigService>.Create(typeof(IConfigService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IAdOperationService>(sp =>
            {
                return ServiceProxy<IAdOperationService>.Create(typeof(IAdOperationService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            // IConfigService above goes through a proxy, while IConfigAccessor is bound to the
            // local ConfigCacheManager type. Reads through AppService.ConfigAccessor therefore use
            // a local object in this process.
            services.AddSingleton(typeof(IConfigAccessor), Type.GetType(string.Format(ProductFutureProAssemblyName, "ConfigCacheManager")));
            services.AddSingleton<IProcessManageService>(sp =>
            {
                return ServiceProxy<IProcessManageService>.Create(typeof(IProcessManageService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IMultiScreenProjectConfigService>(sp =>
            {
                return ServiceProxy<IMultiScreenProjectConfigService>.Create(typeof(IMultiScreenProjectConfigService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton(typeof(ISelfStockFun), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpSelfStockFunHandler")));
            services.AddSingleton<ISelfStockRpcService>(sp =>
            {
                return ServiceProxy<ISelfStockRpcService>.Create(typeof(ISelfStockRpcService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton(typeof(IBlockStockFun), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpBlockStockFunHandler")));
            services.AddSingleton<IBlockStockRpcService>(sp =>
            {
                return ServiceProxy<IBlockStockRpcService>.Create(typeof(IBlockStockRpcService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton(typeof(IPositionStock), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpPositionStockHandler")));
            services.AddSingleton<IPositionStockRpcService>(sp =>
            {
                return ServiceProxy<IPositionStockRpcService>.Create(typeof(IPositionStockRpcService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<ICodeDBManagerService>(sp =>
            {
                return ServiceProxy<ICodeDBManagerService>.Create(typeof(ICodeDBManagerService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            // In this branch the two code-database interfaces are split: the manager interface is
            // a proxy and the accessor interface is the local BpCodeDBAccessorHandler.
            services.AddSingleton(typeof(ICodeDBAccessorService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpCodeDBAccessorHandler")));
            services.AddSingleton(typeof(IWarnManagerService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpWarnManagerServiceHandler")));
            services.AddSingleton<IWindowManageService>(sp =>
            {
                return ServiceProxy<IWindowManageService>.Create(typeof(IWindowManageService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IConditionInteractHelperService>(sp =>
            {
                return ServiceProxy<IConditionInteractHelperService>.Create(typeof(IConditionInteractHelperService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IFlightCacheService>(sp =>
            {
                return ServiceProxy<IFlightCacheService>.Create(typeof(IFlightCacheService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<IFutureOrderHelperService>(sp =>
            {
                return ServiceProxy<IFutureOrderHelperService>.Create(typeof(IFutureOrderHelperService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            services.AddSingleton<ITradeLockManagerService>(sp =>
            {
                return ServiceProxy<ITradeLockManagerService>.Create(typeof(ITradeLockManagerService).AssemblyQualifiedName, IPCDataType.ProtoBuf, 3000);
            });
            // IMarketIniService and IStockLinkService end this branch as local Product.FuturePro
            // types, where the other branch binds them to Product.Data handlers.
            services.AddSingleton(typeof(IMarketIniService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpMarketIniHandler")));
            services.AddSingleton(typeof(IStockLinkService), Type.GetType(string.Format(ProductFutureProAssemblyName, "BpStockLinkHandler")));
        }

        /// <summary>
        /// Registered in every process regardless of the branch taken, after the branch method. The
        /// same null-type rule applies: an unresolvable name throws from the static constructor.
        /// </summary>
        private static void RegisterCommonHandler(IServiceCollection services)
        {
            // The type is looked up under the QuoteReplay namespace of the Privotec.Sdk assembly.
            services.AddSingleton(typeof(IQuoteReplayService), Type.GetType(string.Format(PrivotecSdkAssemblyName, "QuoteReplayManager")));
            // Uses the Flight.Product format, so StopInteractHelper must be loadable in both kinds
            // of process.
            services.AddSingleton(typeof(IStopInteractHelpersService), Type.GetType(string.Format(FlightProductAssemblyName, "StopInteractHelper")));
        }

        /// <summary>
        /// Thin wrapper over the container. For an interface registered above, it returns the same
        /// singleton on every call. For an unregistered T, the GetService&lt;T&gt; extension
        /// returns default, so callers get null rather than an exception.
        /// </summary>
        public static T GetService<T>()
        {
            return ServiceProvider.GetService<T>();
        }

        /// <summary>
        /// Resolves through the container on each access rather than caching in a field. Depending
        /// on the branch, this is a Product.Data type or ConfigCacheManager.
        /// </summary>
        public static IConfigAccessor ConfigAccessor => GetService<IConfigAccessor>();

        /// <summary>
        /// In the process matching DataAppPID this is a local handler; elsewhere it is an IPC
        /// proxy, so calls on it cross processes.
        /// </summary>
        public static IConsoleEventService ConsoleEvent => GetService<IConsoleEventService>();

        /// <summary>
        /// Resolves to a local handler in both branches, DpTradeDataCenterHandler or
        /// BpTradeDataCenterHandler, and is never a proxy.
        /// </summary>
        public static ITradeDataCenterService TradeDataCenter => GetService<ITradeDataCenterService>();
    }

}
