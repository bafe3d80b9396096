/*
 * A paint drawing visual whose arrow-head data set can be read and replaced.
 */
namespace Privotec.Interface
{
    public interface IArrowHeadVisual : IPaintDrawingVisual
    {
        ArrowHeadDataSet DataParameter
        {
            get;
            set;
        }
    }
}
