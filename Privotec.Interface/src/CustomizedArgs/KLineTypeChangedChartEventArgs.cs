/*
 * Chart event arguments reporting the new KLineType, set by the constructor and still settable
 * afterwards.
 */
using Flight.Base;

namespace Privotec.Interface.CustomizedArgs
{
    public class KLineTypeChangedChartEventArgs : ChartEventArgs
    {
        public KLineType KLineType { get; set; }

        public KLineTypeChangedChartEventArgs(KLineType kLineType)
        {
            KLineType = kLineType;
        }
    }
}
