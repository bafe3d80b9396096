using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// A sorted page of securities: the securities in the order the server sorted them and the
    /// size of the whole list. A bad or missing reply gives an empty page and a total of 0.
    /// </summary>
    public class SortedCollectionReplyData
    {
        public SortedCollectionReplyData(DataResponseV2 response)
            : this(response, null)
        {
        }

        /// <summary>
        /// The page from a request split over several replies: their securities in reply order
        /// and the sum of their totals.
        /// </summary>
        public SortedCollectionReplyData(IEnumerable<DataResponseV2> responses, SortArgs sortArgs)
        {
            foreach (DataResponseV2 response in responses ?? Enumerable.Empty<DataResponseV2>())
            {
                var part = new SortedCollectionReplyData(response, sortArgs);
                securities.AddRange(part.securities.Where(s => !securities.Contains(s)));
                total += part.total;
            }
        }

        /// <summary>
        /// The page of <paramref name="sortArgs"/>: a reply that holds the whole list is cut to
        /// the page's rows (begin, count; count 0 keeps the rest).
        /// </summary>
        public SortedCollectionReplyData(DataResponseV2 response, SortArgs sortArgs)
        {
            if (response == null || response.IsBad)
                return;
            List<Security> all = response.Records.Select(r => r.Security).Where(s => !Security.IsNullOrBad(s)).Distinct().ToList();
            total = response.TotalCount >= 0 ? response.TotalCount : all.Count;
            if (sortArgs != null && response.TotalCount < 0 && (sortArgs.begin > 0 || sortArgs.count > 0))
            {
                IEnumerable<Security> page = all.Skip(Math.Max(0, sortArgs.begin));
                all = (sortArgs.count > 0 ? page.Take(sortArgs.count) : page).ToList();
            }
            securities = all;
        }

        public List<Security> securities { get; } = new List<Security>();

        public int total { get; private set; }
    }
}
