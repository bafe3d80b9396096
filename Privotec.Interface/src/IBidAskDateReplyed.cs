/*
 * Implementers expose one parameterless method, RefreshBidAskSigns, that returns nothing.
 */
namespace Privotec.Interface
{
    public interface IBidAskDateReplyed
    {
        void RefreshBidAskSigns();
    }
}
