/*
 * Holds a public IsShow field that starts at -1 until set.
 */
namespace Flight.Base
{
    public class CompanyBase
    {
        public int IsShow = -1;
    }
}
