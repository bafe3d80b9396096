/*
 * A drawing visual that carries a settable list of polyline parameters for DoPlot to draw.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// IPolyLineVisual 接口中含有相关参数，并通过DoPlot()生成的DrawingVisual，以供SecurityGrid展示，渐少外界的介入，用中间转接者来维持绘制过程。
    /// </summary>
    public interface IPolyLineVisual : IPaintDrawingVisual
    {
        List<PolylineParameter> listParameter
        {
            get;
            set;
        }
    }
}
