// Stand-in for Femas.EnumVolumeConditionType (Femas trading API wrapper): the flag values of the Femas API
// (USTP), with the spellings the adapter uses for one value sharing it.
namespace Femas
{
    public enum EnumVolumeConditionType : sbyte
    {
        AV = (sbyte)'1',
        CV = (sbyte)'3'
    }
}
