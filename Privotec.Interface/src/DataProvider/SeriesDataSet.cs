/*
 * Abstract base for series data whose subclasses define how Clear empties them.
 */
namespace Privotec.Interface.DataProvider
{
    public abstract class SeriesDataSet
    {
        public abstract void Clear();
    }
}
