/*
 * Handler signature for market changes, taking the sender and MarketChangedEventArgs.
 */
namespace Jalsavan.Sdk
{
    public delegate void MarketChangedEventHandler(object sender, MarketChangedEventArgs e);
}
