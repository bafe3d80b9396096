/*
 * A drawing visual that carries one settable polygon data set for DoPlot to draw.
 */
namespace Privotec.Interface
{
    /// <summary>
    /// IPolygonVisual 接口中含有相关参数，并通过DoPlot()生成的DrawingVisual，以供SecurityGrid展示，渐少外界的介入，用中间转接者来维持绘制过程。
    /// </summary>
    public interface IPolygonVisual : IPaintDrawingVisual
    {
        PolygonDataSet DataParameter
        {
            get;
            set;
        }
    }
}
