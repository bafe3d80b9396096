using System;

namespace Privotec.Interface
{
    /// <summary>
    /// A column of a column series: the time it stands at and the values it spans.
    /// </summary>
    public class ColumnPonit
    {
        public ColumnPonit(DateTime date_time, double beginValue, double endValue)
        {
            this.date_time = date_time;
            this.beginValue = beginValue;
            this.endValue = endValue;
        }

        public DateTime date_time;

        public double beginValue;

        public double endValue;
    }
}
