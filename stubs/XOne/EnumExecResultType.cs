// Part of the XOne stand-in (the XOne trading API wrapper, namespace XOneWrap): option exercise result.
namespace XOneWrap
{
    public enum EnumExecResultType
    {
        NoExec = 'n', Canceled = 'c', OK = '0', Unknown = 'a',
    }
}
