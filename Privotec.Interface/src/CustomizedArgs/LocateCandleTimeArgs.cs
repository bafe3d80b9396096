/*
 * Chart event arguments giving a start time, an optional end time and a drag status.
 */
using Drawing.Abstraction.Interface;
using System;

namespace Privotec.Interface.CustomizedArgs
{
    public class LocateCandleTimeArgs : ChartEventArgs
    {
        public DateTime StartDateTime;
        public DateTime? EndDateTime;
        public CandleTimeBeltDragStatus dragStatus;
    }
}
