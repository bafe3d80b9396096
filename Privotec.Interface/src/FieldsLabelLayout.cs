/*
 * Grid layout for field labels, holding column and row counts and the settings of each label.
 */
using System.Collections.Generic;

namespace Privotec.Interface
{
    public class FieldsLabelLayout
    {
        public uint column_count;

        public uint row_count;

        public List<LabelConfig> label_configs = new List<LabelConfig>();
    }
}
