/*
 * Accepts fields and layouts through a write-only property with no getter.
 */
namespace Privotec.Interface
{
    public interface IFieldLayoutsSettable
    {
        SecurityFieldAndLayouts fields_and_layouts { set; }
    }
}
