// Stand-in for the CTP managed trading API (Ctp.Core): a value set of the API.
namespace Ctp.Core
{
    public enum EnumExecOrderCloseFlagType : sbyte
    {
        AutoClose = (sbyte)'0',
        NotClose = (sbyte)'1',
    }
}
