/*
 * Lets a host read and set an indicator title's top margin.
 */
namespace Privotec.Interface
{
    public interface IIndicatorTitleMarginSettable
    {
        double IndicatorTitleTopMargin
        {
            get;
            set;
        }
    }
}
