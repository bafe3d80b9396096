/*
 * Tests sorting and paging of security rows. OrderBy takes rows built by Rows, each a UCFS
 * security with one settlement-price value, plus a SortArgs whose first two numbers are a start
 * index and a count. It returns one page in Securities and the count of all rows in Total. The
 * last test pages a plain list through GetSortLocalSecurities instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.BusinessModule;
using Privotec.Core;
using Xunit;

namespace Tests.Privotec
{
    public class SortedSecurityListTests
    {
        private static readonly Field Price = QuoteFields.settlement_price;

        private static List<KeyValuePair<Security, Dictionary<Field, object>>> Rows(params (string code, double price)[] rows) =>
            rows.Select(r => new KeyValuePair<Security, Dictionary<Field, object>>(
                new Security("UCFS", r.code), new Dictionary<Field, object> { [Price] = r.price })).ToList();

        private static string[] Codes(OrderedResult result) => result.Securities.Select(s => s.Code.ToString()).ToArray();

        [Fact]
        public void OrderBy_returns_the_requested_page_of_the_sorted_rows_and_the_total()
        {
            var rows = Rows(("ag", 5000), ("au", 450), ("cu", 70000), ("al", 19000));

            // Descending gives cu 70000, al 19000, ag 5000, au 450; start 1 and count 2 skip cu
            // and take al and ag, while Total stays 4.
            var result = good_future_compare_data.instance.OrderBy(rows, new SortArgs(1, 2, SortOrder.Descending, Price));

            Assert.Equal(new[] { "al", "ag" }, Codes(result));
            Assert.Equal(4, result.Total);
        }

        [Theory]
        [InlineData(SortOrder.Ascending, new[] { "au", "ag", "cu" })]
        [InlineData(SortOrder.Descending, new[] { "ag", "au", "cu" })]
        public void OrderBy_puts_rows_without_a_value_last_in_either_order(SortOrder order, string[] expected)
        {
            // NaN marks a row without a value: ascending gives au 450 then ag 5000, descending ag
            // then au, and cu comes last both times.
            var rows = Rows(("cu", double.NaN), ("ag", 5000), ("au", 450));

            var result = good_future_compare_data.instance.OrderBy(rows, new SortArgs(0, 10, order, Price));

            Assert.Equal(expected, Codes(result));
        }

        [Fact]
        public void OrderBy_past_the_last_row_gives_an_empty_page()
        {
            // Start 3 lies past the single row, so the page is empty yet Total still reports that
            // one row.
            var result = good_future_compare_data.instance.OrderBy(Rows(("ag", 5000)), new SortArgs(3, 10, SortOrder.Ascending, Price));

            Assert.Empty(result.Securities);
            Assert.Equal(1, result.Total);
        }

        [Fact]
        public async Task A_list_kept_in_its_own_order_gives_its_last_page_and_the_whole_count_as_total()
        {
            var list = Enumerable.Range(0, 10).Select(i => new Security("UCFS", "ag" + i)).ToList();

            // With start 8 and count 5 over ten securities only ag8 and ag9 remain, in list order,
            // and total is the full ten rather than the page size.
            SortedSecurityReply reply = await BlockSecurityRequestManager.GetSortLocalSecurities(list, new SortArgs(8, 5, SortOrder.Ascending, QuoteFields.zero));

            Assert.Equal(new[] { "ag8", "ag9" }, reply.securities.Select(s => s.Code.ToString()));
            Assert.Equal(10, reply.total);
        }
    }
}
