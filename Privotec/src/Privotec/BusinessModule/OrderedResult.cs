/*
 * Holds a list of securities with a Total value. SortParam pairs a sort order with a field and
 * gives value equality on them, so equal sort settings compare and hash alike.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.BusinessModule
{
    public class OrderedResult
    {
        public List<Security> Securities { get; set; }
        public int Total { get; set; }
    }

    public class SortParam
    {
        public SortOrder SortOrder { get; set; }
        public Field SortField { get; set; }

        public SortParam(SortOrder order, Field field)
        {
            this.SortOrder = order;
            this.SortField = field;
        }

        /// <summary>
        /// Copies order and sort_by from a SortArgs.
        /// </summary>
        public static SortParam FormSortArgs(SortArgs sortArgs)
        {
            return new SortParam(sortArgs.order, sortArgs.sort_by);
        }

        public override int GetHashCode()
        {
            // Uses the same two parts as Equals (order and FieldID), so equal instances hash
            // alike.
            return this.SortOrder.GetHashCode() ^ (this.SortField.FieldID.GetHashCode() << 4);
        }

        public override bool Equals(object obj)
        {
            SortParam sp = obj as SortParam;
            // Fields are compared by FieldID rather than by reference; null or a non-SortParam
            // returns false.
            if (sp != null && this.SortField.FieldID == sp.SortField.FieldID && this.SortOrder == sp.SortOrder)
            {
                return true;
            }
            return false;
        }
    }
}
