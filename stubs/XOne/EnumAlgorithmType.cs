// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): profit algorithm.
namespace XOneWrap
{
    public enum EnumAlgorithmType
    {
        All = '1', OnlyLost = '2', OnlyGain = '3', None = '4',
    }
}
