/*
 * Operations on a multiple: Add, Reduce, ReSet or Reflesh.
 */
namespace Privotec.Interface
{
    public enum MultipleOperationType
    {
        Add,
        Reduce,
        ReSet,
        Reflesh,
    }
}
