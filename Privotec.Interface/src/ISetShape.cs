/*
 * Lets a caller get or set which ColorModuleShape an implementer uses.
 */
namespace Privotec.Interface
{
    public interface ISetShape
    {
        ColorModuleShape ColorModule { get; set; }
    }
}
