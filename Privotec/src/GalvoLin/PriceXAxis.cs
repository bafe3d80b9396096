/*
 * Turns a price value into a fraction along a discrete X axis built from one or more value
 * sections. The fraction is the value's offset inside its section plus the widths of all earlier
 * sections, each divided by the summed width of all sections. As a result, sections sit end to
 * end, each sized by its price span.
 */
using Privotec.UI;
using System;
using System.Linq;
using System.Xml.Linq;
using static System.Net.Mime.MediaTypeNames;
using GalvoLin.Abstractions;

namespace GalvoLin
{
    /// <summary>
    /// 價格  X 軸專用類
    /// </summary>
    public class PriceXAxis : DiscreteAxis
    {
        public PriceXAxis(AxisPosition position) : base(position)
        {
        }

        public override IFormatProvider FormatProvider => null;

        public override double IntervalPositioning(ValueSection section, IVariable variable, int step)
        {
            // The value is first shifted by step; a shifted value outside the given section's
            // Left..Right gives NaN. The variable, section and all sections must hold
            // Value<double>.
            variable = new Value<double>((variable as Value<double>).Data + step);
            if ((variable as Value<double>).Data      < (section.Left as Value<double>).Data || (variable as Value<double>).Data       > (section.Right as Value<double>).Data)
                return double.NaN;

            var sections = GetSectionsExcept(section);
            var totalMilliseconds = 0.0;
            int index = 0;
            int sectionIndex = -1;
            foreach (var it in sections)
            {
                // If more than one section contains the value, the last one found wins.
                if (it.Contains(variable))
                    sectionIndex = index;
                var start = (it.Left as Value<double>).Data;
                var end = (it.Right as Value<double>).Data;
                totalMilliseconds += end - start;
                index++;
            }

            // With one section equal to the argument, 150 in 100..200 gives (150 − 100) / 100 =
            // 0.5.
            if (sections.Count == 1 && sections[0].Equals(section))
            {
                return ((variable as Value<double>).Data - (section.Left as Value<double>).Data) / totalMilliseconds;
            }

            if (sections.Count == 0 || sectionIndex == -1)
                return double.NaN;
            else
            {
                // Example: sections 0..10 and 20..40 give a total of 30, and 25 lies in the second
                // one, so the result is 10/30 + (25 − 20)/30 = 0.5.
                var priceValue1 = sections.Take(sectionIndex).Select(it => ((it.Right as Value<double>).Data - (it.Left as Value<double>).Data) / totalMilliseconds).Sum();

                var startSection = (sections[sectionIndex].Left as Value<double>).Data;
                var endSection = (sections[sectionIndex].Right as Value<double>).Data;

                return ((variable as Value<double>).Data - startSection) / totalMilliseconds + priceValue1;
            }
        }
    }
}
