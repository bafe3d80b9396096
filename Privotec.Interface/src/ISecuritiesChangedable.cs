/*
 * Raises securities_changed so that listeners can react.
 */
namespace Privotec.Interface
{
    public interface ISecuritiesChangedable
    {
        event SecuritiesChangedDelegate securities_changed;
    }
}
