/*
 * Four public double bounds that form two Y ranges, y and ya. In a default instance all four are
 * zero.
 */
namespace Privotec.Interface
{
    public struct YSingleRange
    {
        public double y_min;
        public double y_max;
        public double ya_min;
        public double ya_max;
    }
}
