/*
 * Holds one leg's contract code with its ordered and filled quantities.
 */
namespace Flight.BusinessModule
{
    public class LegOrderProgress
    {
        public Jalsavan.Sdk.Code_F Code { get; set; }
        public int Ordered { get; set; }
        public int Filled { get; set; }
    }
}
