/*
 * Grid component parameters plus a set of supported Field values, each held at most once.
 */
using Privotec.Core;
using Privotec.Interface;
using System.Collections.Generic;

namespace Privotec.Interface
{
    public class FieldAssociatedComponentParam : GridComponentBaseParams
    {
        public HashSet<Field> SupportFieldList { get; set; }
    }
}
