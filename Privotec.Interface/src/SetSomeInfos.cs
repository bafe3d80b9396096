/*
 * A readable and writable InfosName string for implementers.
 */
namespace Privotec.Interface
{
    public interface SetSomeInfos
    {
        string InfosName { get; set; }
    }
}
