/*
 * Connection stages; the numbers jump after Connected, so they are not consecutive.
 */
namespace Flight.TradeCore
{
    public enum ConnectionStatus
    {
        Disconnected = 0,

        Connecting = 1,

        Connected = 2,

        SafeConnected = 30,

        Registered = 42,
    }
}
