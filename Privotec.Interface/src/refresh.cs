/*
 * Callback that pairs a RefreshType with an untyped data object.
 */
namespace Privotec.Interface
{
    public delegate void refresh(RefreshType type, object data);

}
