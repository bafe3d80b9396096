/*
 * Declares a class with no members and no behaviour.
 */
namespace Privotec.Interface
{
    public class LabelConfig
    {
    }
}
