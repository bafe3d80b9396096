/*
 * Carries one public field, IsShow, which starts at -1 until set.
 */
namespace Flight.Company
{
    public class CompanyBase
    {
        public int IsShow = -1;
    }
}
