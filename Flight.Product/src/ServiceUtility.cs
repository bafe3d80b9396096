using Jalsavan.Sdk;
using Privotec.Interface;

namespace Flight.Product
{
    /// <summary>
    /// The trade services the multi-account screens use, resolved from the program's service registry.
    /// </summary>
    public static class ServiceUtility
    {
        public static ITradeCallerManagerService TradeCallerManagerService => AppService.GetService<ITradeCallerManagerService>();

        public static ITradeAccountService TradeAccountService => AppService.GetService<ITradeAccountService>();

        public static ITradeGroupService TradeGroupService => AppService.GetService<ITradeGroupService>();
    }
}
