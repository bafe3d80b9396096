/*
 * Declares a class without members, so instances hold nothing.
 */
namespace Privotec.Interface
{
    public class LocateCandleTimeParam
    {
    }
}
