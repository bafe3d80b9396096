using Privotec.Util;

namespace Privotec.Sdk.Internals
{
    /// <summary>
    /// The SDK's host overrides: the server addresses that replace the configured ones for a user.
    /// The data process turns them off at start (HostOverrideEnabledState.Disabled), so a request
    /// then keeps the configured addresses and only records the user it was made for.
    /// </summary>
    public class DnsManager
    {
        public static DnsManager Instance { get; } = new DnsManager();

        private static HostOverrideEnabledState _state = HostOverrideEnabledState.Enabled;

        public static void SetHostOverrideEnabledState(HostOverrideEnabledState state)
        {
            _state = state;
        }

        /// <summary>The user the last request was made for ("" before login).</summary>
        public string RequestedUserId { get; private set; }

        public void RequsetSDKHost(string userId)
        {
            RequestedUserId = userId ?? string.Empty;
            if (_state == HostOverrideEnabledState.Disabled)
            {
                LogHelper.Quote.LogInfo($"DnsManager: host overrides disabled, configured servers kept (user '{RequestedUserId}')");
            }
        }
    }
}
