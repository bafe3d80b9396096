using GalvoLin.Abstractions;

namespace GalvoLin
{
    /// <summary>
    /// A numeric axis showing the span Range evenly from Start to End.
    /// </summary>
    public class ContinuousAxis : AxisVisual<IVariable>
    {
        public ContinuousAxis(AxisPosition position) : base(position)
        {
        }

        public ValueRange Range { get; set; } = new ValueRange(0, 1);

        public override double GetPosition(IVariable value)
        {
            if (!(value is Value<double> number) || Range.Sum == 0)
            {
                return double.NaN;
            }
            return (number.Data - Range.Min.Data) / Range.Sum;
        }
    }
}
