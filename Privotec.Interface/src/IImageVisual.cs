/*
 * A paint drawing visual holding a list of image parameters.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    public interface IImageVisual : IPaintDrawingVisual
    {
        List<ImageParameter> Paramters { get; set; }
    }
}
