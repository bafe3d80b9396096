/*
 * Holds vertical drag offsets and axis scale, with calls to reset, record and update the offset
 * and to map a y value.
 */
namespace Privotec.Interface
{
    public interface IChartDragY
    {
        double LastOffetY { get; set; }
        double OffetY { get; set; }
        double YAxisProporTion { get; set; }
        double OriYAxisValue { get; set; }

        double GetDragNewYValue(double ori);

        void ResetOffetY();

        void RecordOffetY();

        void UpdateOffetY(double ori, double now);
    }
}
