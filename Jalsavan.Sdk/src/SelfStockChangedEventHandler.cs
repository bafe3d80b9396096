/*
 * Handler type for the SelfStockChanged event of ISelfStockFun, taking the sender and event
 * arguments.
 */
namespace Jalsavan.Sdk
{
    public delegate void SelfStockChangedEventHandler(object sender, SelfStockChangedEventArgs args);
}
