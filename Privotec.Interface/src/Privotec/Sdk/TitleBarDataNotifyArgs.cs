/*
 * Event data for title-bar updates: an index plus field values, keyed by QuoteField or held as
 * named pairs.
 */
using Privotec.Core;
using System;
using System.Collections.Generic;

namespace Privotec.Sdk
{
    public class TitleBarDataNotifyEventArgs : EventArgs
    {
        public int index;
        /// <summary>
        /// Lists of pairs keep their insertion order and allow repeated names, unlike the
        /// dictionary below.
        /// </summary>
        public List<KeyValuePair<string, Privotec.Core.FieldValue>> IndexListDataDic = new List<KeyValuePair<string, Privotec.Core.FieldValue>>();
        public Dictionary<QuoteField, FieldValue> FieldDataDic = new Dictionary<QuoteField, FieldValue>();
        public List<KeyValuePair<string, Privotec.Core.FieldValue>> NoIndexListDataDic = new List<KeyValuePair<string, Privotec.Core.FieldValue>>();
    }

    public delegate void TitleBarDataNotifyHandler(object sender, TitleBarDataNotifyEventArgs e);
}
