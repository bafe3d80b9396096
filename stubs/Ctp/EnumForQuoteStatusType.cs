// Stand-in for the CTP managed trading API (Ctp.Core): a value set of the API.
namespace Ctp.Core
{
    public enum EnumForQuoteStatusType : sbyte
    {
        Submitted = (sbyte)'a',
        Accepted = (sbyte)'b',
        Rejected = (sbyte)'c',
    }
}
