using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>Turns the records of a series reply into trend samples.</summary>
    internal static class ReplyItems
    {
        internal static List<TrendReplyDataItem> ToTrendItems(DataResponseV2 response, bool isPush)
        {
            if (response == null || response.IsBad)
                return new List<TrendReplyDataItem>();
            return response.Records
                .OrderBy(r => r.Time)
                .Select(r => new TrendReplyDataItem(r.Time, r.Values.ToDictionary(p => AsQuoteField(p.Key), p => new FieldValue(p.Value)), isPush))
                .ToList();
        }

        private static QuoteField AsQuoteField(Field field)
        {
            return field as QuoteField ?? new QuoteField(field.FieldID, field.Name, field.DataType, 1);
        }
    }
}
