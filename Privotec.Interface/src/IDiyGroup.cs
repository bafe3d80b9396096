/*
 * Declares a delegate type that takes no arguments and returns a string.
 */
namespace Privotec.Interface
{
    public delegate string GetDiyGroupDelegate();
}
