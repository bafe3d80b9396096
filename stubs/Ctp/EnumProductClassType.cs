// Stand-in for the CTP managed trading API (Ctp.Core): a value set of the API.
namespace Ctp.Core
{
    public enum EnumProductClassType : sbyte
    {
        FUTURES = (sbyte)'1',
        OPTIONS = (sbyte)'2',
        Combination = (sbyte)'3',
        Spot = (sbyte)'4',
        EFP = (sbyte)'5',
        SpotOption = (sbyte)'6',
    }
}
