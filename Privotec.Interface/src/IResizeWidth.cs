/*
 * Hands a width to the implementer through IsResizeWidth, which returns nothing.
 */
namespace Privotec.Interface
{
    public interface IResizeWidth
    {
        void IsResizeWidth(double Width);
    }
}
