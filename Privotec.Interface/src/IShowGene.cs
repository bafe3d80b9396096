/*
 * Declares one read-write boolean, isShowGene, that callers can get or set.
 */
namespace Privotec.Interface
{
    public interface IShowGene
    {
        bool isShowGene { get; set; }
    }
}
