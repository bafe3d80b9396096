/*
 * Holds a mutable minimum and maximum of one scale type, both set by the constructor.
 */
namespace Privotec.Interface.Axis
{
    public class AxisRange<scale_type>
    {
        public AxisRange(scale_type minimum, scale_type maximum)
        {
            min = minimum;
            max = maximum;
        }

        public scale_type min { get; set; }

        public scale_type max { get; set; }
    }
}
