/*
 * Notifies an implementer of a market change, with the market passed as a string.
 */
namespace Privotec.Interface
{
    public interface IMarketChanged
    {
        void MarketChanged( string market );
    }
}
