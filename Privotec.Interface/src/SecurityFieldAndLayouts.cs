/*
 * Declares an empty class that carries no data.
 */
namespace Privotec.Interface
{
    public class SecurityFieldAndLayouts
    {
    }
}
