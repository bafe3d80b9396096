using System.Collections.Generic;

namespace Privotec.Interface
{
    /// <summary>
    /// 画直线Visual接口
    /// </summary>
    public interface IStraightLineVisual :IPaintDrawingVisual
    {
        /// <summary>
        /// 是否是使用画线 ，一般情况使用Line 来画线，如果设置true 就使用DrawLine来画 该画法会有交叉重叠部分
        /// </summary>
        bool IsUseDrawLine { get; set; }

        /// <summary>
        /// 所有直线参数
        /// </summary>
        List<LineParameter> ListLineParameter { get; set; }
    }
}
