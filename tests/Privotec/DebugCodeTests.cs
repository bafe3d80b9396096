using Privotec.BusinessModule;
using Xunit;

namespace Tests.Privotec
{
    public class DebugCodeTests
    {
        [Fact]
        public void A_debug_code_runs_its_command_by_its_number()
        {
            // Code 1 writes the sessions' time zones to %TEMP% off the calling thread; silent, it shows nothing.
            Assert.True(PrivotecDebugerManager.Current.TryExcuteCommand("HEVODEBUGCODE1", true));
        }

        [Theory]
        [InlineData("HEVODEBUGCODE0")]
        [InlineData("HEVODEBUGCODEx")]
        [InlineData("HEVO")]
        public void An_unknown_or_malformed_code_is_refused(string code)
        {
            Assert.False(PrivotecDebugerManager.Current.TryExcuteCommand(code, true));
        }
    }
}
