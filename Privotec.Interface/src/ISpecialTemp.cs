/*
 * Declares one read-write flag, is_special_grid, that callers can get or set.
 */
namespace Privotec.Interface
{
    public interface ISpecialTemp
    {
        bool is_special_grid { get; set; }
    }
}
