/*
 * Implementers expose one read-write string property, PageName, for naming a page.
 */
namespace Privotec.Interface
{
    public interface IPageSettable
    {
        string PageName { get; set; }
    }
}
