/*
 * Lists three company kinds; Normal is the zero value and therefore the default.
 */
namespace Flight.Company
{
    public enum CompanyType
    {
        Normal,
        Crack,
        Moni
    }
}
