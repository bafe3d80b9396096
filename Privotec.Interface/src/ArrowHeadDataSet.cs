/*
 * Declares a class with no members, so it holds no data.
 */
namespace Privotec.Interface
{
    public class ArrowHeadDataSet
    {
    }
}
