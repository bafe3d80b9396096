// Stand-in for the CTP managed trading API (Ctp.Core): a value set of the API.
namespace Ctp.Core
{
    public enum SubscriptionMode
    {
        Restart = 0,
        Quick = 2,
    }
}
