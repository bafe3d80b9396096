namespace GalvoLin
{
    /// <summary>
    /// The span [Min, Max] a continuous axis shows; Sum is its width.
    /// </summary>
    public class ValueRange
    {
        public ValueRange(double min, double max)
        {
            Min = new Value<double>(min);
            Max = new Value<double>(max);
        }

        public Value<double> Min { get; }

        public Value<double> Max { get; }

        public double Sum => Max.Data - Min.Data;
    }
}
