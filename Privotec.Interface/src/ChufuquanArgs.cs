/*
 * Chart event argument wrapping a RightArgs value given to the constructor and exposed through a
 * settable property.
 */
using Privotec.Core;
using Drawing.Abstraction.Interface;

namespace Privotec.Interface
{
    public class ChufuquanArgs : ChartEventArgs
    {
        public RightArgs RightArg { get; set; }
        public ChufuquanArgs(RightArgs rightArg)
        {
            RightArg = rightArg;
        }
    }
}
