using Flight.Base;
using Flight.Sdk;
using Jalsavan.Sdk;
using Xunit;

namespace FlightSdkTests
{
    /// <summary>
    /// The trading window's launch arguments as its host passes them, parsed into UserManager.
    /// </summary>
    public class UserManagerArgsTests
    {
        [Fact]
        public void KeyValueArgumentsSetTheSession()
        {
            var user = UserManager.Current;
            user.ProgramArgs = new[] { "LoginType=2", "OtherMsg=parent=7", "NoValue", "Code=", "MainTrendCode=" };

            Assert.Equal(StartType.CFMMC, user.CurrentStartType);
            // Text after a second '=' is dropped.
            Assert.Equal("parent", user.OtherParentArg);
            Assert.Same(Code_F.BadValue, user.MainCode);
            Assert.Empty(user.MainTrendCodeList);
        }

        [Fact]
        public void StartTypeThatIsNoNumberThrows()
        {
            Assert.Throws<System.FormatException>(() => UserManager.Current.ProgramArgs = new[] { "LoginType=trade" });
        }
    }
}
