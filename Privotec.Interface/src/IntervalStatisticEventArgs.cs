/*
 * Chart event argument with two System.Windows points marking a start and an end position, a
 * security name and a CandleXAxisChanged flag.
 */
using Drawing.Abstraction.Interface;
using Privotec.Api.Quotes;
using Privotec.Core;
using System.Windows;

namespace Privotec.Interface
{
    public class IntervalStatisticEventArgs : ChartEventArgs
    {
        public Point StartPoint { get; set; } 

        public Point EndPoint { get; set; }

        public string SecurityName { get; set; }

        public bool CandleXAxisChanged { get; set; }
    }
}
