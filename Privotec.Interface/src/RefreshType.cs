/*
 * Refresh kinds: Add, Delete, Update or UpdateBanch.
 */
namespace Privotec.Interface
{
    public enum RefreshType
    {
        Add,
        Delete,
        Update,
        UpdateBanch
    }
}
