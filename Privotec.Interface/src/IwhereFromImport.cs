/*
 * Two read-write flags, IsFromToFavorite and IsFromToBlocklist, for an import.
 */
namespace Privotec.Interface
{
    public interface IwhereFromImport
    {
        bool IsFromToFavorite { get; set; }
        bool IsFromToBlocklist { get; set; }
    }
}
