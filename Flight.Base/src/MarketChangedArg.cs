/*
 * Carries the changed market as a single string.
 */
namespace Flight.Base
{
    public class MarketChangedArg
    {
        public string MarketString { get; set; }
    }
}
