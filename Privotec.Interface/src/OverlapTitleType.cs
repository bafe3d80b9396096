/*
 * Operations on overlap titles: Clear, Add, Remove or Update.
 */
namespace Privotec.Interface
{
    public enum OverlapTitleType
    {
        Clear,
        Add,
        Remove,
        Update
    }
}
