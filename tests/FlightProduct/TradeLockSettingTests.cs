using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Flight.Product;
using Jalsavan.Sdk;
using Privotec.CompositeControl.SystemSetting;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Util;
using ProductDataTests;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The trade lock's switch as the system settings window saves it (its check box's handler,
    /// TradeLockSetting.Save) read by TradeLockManager, in the data process where the program
    /// creates it: switched on, the manager watches the clock for the idle time. The idle time
    /// itself is read on the clock's tick, in a method that goes to the WPF dispatcher and does not
    /// load under Mono, so the manager is let go before the next tick.
    /// </summary>
    public class TradeLockSettingTests : IClassFixture<DataProcessDomain>
    {
        private readonly DataProcessDomain _domain;

        public TradeLockSettingTests(DataProcessDomain domain)
        {
            _domain = domain;
        }

        [Fact]
        public void ALockSwitchedOnInTheSettingsIsWatchedByTheTradeLock() => _domain.Run(SwitchJob);

        private static Task SwitchJob()
        {
            var clock = typeof(DateTimeService).GetField(nameof(DateTimeService.DataTimeChange), BindingFlags.NonPublic | BindingFlags.Static);
            TradeLockSetting.Save(true, "15");
            // The data process's services are built first, so the manager watches the clock only
            // for the moment it takes to look.
            AppService.GetService<ITradeCallerManagerService>();

            var tradeLock = new TradeLockManager();
            var watching = (clock.GetValue(null) as Delegate)?.GetInvocationList().Any(d => d.Target == tradeLock);
            tradeLock.Dispose();

            Assert.True(watching);
            // the idle minutes where the manager's tick reads them
            Assert.Equal(15, Convert.ToInt32(personal_center.instance.GetValue("basic_set/trade_safe/lock_trade_time")));
            return Task.CompletedTask;
        }
    }
}
