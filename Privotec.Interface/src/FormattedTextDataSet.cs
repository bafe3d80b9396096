using System.Collections.Generic;
using System.Windows.Media;

namespace Privotec.Interface
{
    public class FormattedTextDataSet
    {
        /// <summary>
        /// Clips every text when set.
        /// </summary>
        public Geometry ClipRectangle { get; set; }

        public List<FormattedTextPoint> points { get; set; } = new List<FormattedTextPoint>();
    }
}
