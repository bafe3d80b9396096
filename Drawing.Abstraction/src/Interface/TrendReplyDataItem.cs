/*
 * Holds one time point of trend data, its time and quote field values, marked push or query.
 */
using System;
using System.Collections.Generic;

namespace Privotec.Core
{
    public class TrendReplyDataItem
    {
        //for trend push 
        public bool is_push_item = false; //true:push date proces ,false:complete query date proces

        public TrendReplyDataItem()
        { }

        /// <summary>
        /// Leaving is_push out marks the item as a complete-query item.
        /// </summary>
        public TrendReplyDataItem(DateTime date_time, Dictionary<QuoteField, FieldValue> field_values, bool is_push = false)
        {
            this.date_time = date_time;
            this.field_values = field_values;
            this.is_push_item = is_push;
        }

        public DateTime date_time { get; set; }
        public Dictionary<QuoteField, FieldValue> field_values { get; set; }

    }
}
