/*
 * Lets a caller get or set the current PoolType of an implementer.
 */
namespace Privotec.Interface
{
    public interface ISetPoolType
    {
        PoolType CurrentPoolType { get; set; }
    }
}
