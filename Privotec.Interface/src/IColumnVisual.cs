/*
 * A paint drawing visual carrying its candle column line parameters.
 */
namespace Privotec.Interface
{
    public interface IColumnVisual : IPaintDrawingVisual
    {
        CandleColumnLineParameter columnParameter { get; set; }
    }
}
