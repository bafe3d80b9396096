/*
 * A two-state operation: Set is 0 and Reset is 1.
 */
namespace Privotec.Interface
{
    public enum OpType
    {
        Set,
        Reset
    }
}
