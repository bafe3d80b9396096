// Stand-in for the CTP managed trading API (Ctp.Core): a value set of the API.
namespace Ctp.Core
{
    public enum EnumProductClassType : sbyte
    {
        FUTURES = (sbyte)'1',
        OPTIONS = (sbyte)'2',
        Combination = (sbyte)'3',
    }
}
