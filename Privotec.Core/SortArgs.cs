namespace Privotec.Core
{
    /// <summary>
    /// A sorted page request: <see cref="count"/> records from row <see cref="begin"/>, ordered by
    /// <see cref="sort_by"/>. A count of 0 asks for every record; sorting by
    /// <see cref="QuoteFields.zero"/> asks for none.
    /// </summary>
    public class SortArgs
    {
        public SortArgs(int begin, int count, SortOrder order, Field sort_by)
        {
            this.begin = begin;
            this.count = count;
            this.order = order;
            this.sort_by = sort_by ?? QuoteFields.zero;
        }

        public int begin { get; set; }

        public int count { get; set; }

        public SortOrder order { get; set; }

        public Field sort_by { get; set; }
    }
}
