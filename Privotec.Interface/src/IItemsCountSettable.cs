/*
 * Lets a host set an item count; the value is write-only.
 */
namespace Privotec.Interface
{
    public interface IItemsCountSettable
    {
        int ItemsCount
        {
            set;
        }

    }
}
