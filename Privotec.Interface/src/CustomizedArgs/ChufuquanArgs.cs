/*
 * Chart event arguments wrapping one RightArgs value, supplied by the constructor and replaceable
 * later.
 */
using Privotec.Core;

namespace Privotec.Interface.CustomizedArgs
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
