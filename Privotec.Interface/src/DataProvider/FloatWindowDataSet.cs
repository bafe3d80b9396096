/*
 * Holds one point's quote figures for a floating window as public fields. Optional extra values
 * keyed by Field go in a dictionary that is created on the first set.
 */
using Privotec.Core;
using System;
using System.Collections.Generic;

namespace Privotec.Interface.DataProvider
{
    public class FloatWindowDataSet
    {
        Dictionary<Field, FieldValue> _extra_data;

        public DateTime date_time;
        public double lastest_price;
        public double rise_and_fall;
        public double rise_precent;
        public double average_price;
        public double position;
        public double sum_transaction_volume;
        public double sum_transaction_amount;
        public double transaction_volume;
        public double transaction_amount;

        /// <summary>
        /// Overwrites any existing value for the key and returns this, so calls can be chained.
        /// </summary>
        public FloatWindowDataSet set_extra_data(Field key, FieldValue value)
        {
            if (_extra_data == null)
            {
                _extra_data = new Dictionary<Field, FieldValue>();
            }
            _extra_data[key] = value;
            return this;
        }

        /// <summary>
        /// Returns FieldValue.bad_value both when nothing has been set yet and when the key is
        /// absent.
        /// </summary>
        public FieldValue get_extra_data(Field key)
        {
            if (_extra_data == null)
            {
                return FieldValue.bad_value;
            }
            FieldValue value;
            return _extra_data.TryGetValue(key, out value)
                ? value
                : FieldValue.bad_value;
        }
    }
}
