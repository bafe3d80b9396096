/*
 * Implements IQuoteAdapter with no behaviour: Init, Sub and UnSub all return false,
 * OnQuoteReceived is never raised, and Dispose does nothing, so QuoteManager.Load reports failure
 * for it.
 */
using Flight.Base;
using System;
using System.Collections.Generic;

namespace Flight.Quote
{
    public class SimQuoteAdapter : IQuoteAdapter
    {
        public QuoteAdapterCfg AdapterCfg { get; set; }

        public event Action<string, QuoteInfo> OnQuoteReceived;

        public void Dispose()
        {
        }

        public bool Init()
        {
            return false ;
        }

        public bool Sub(List<string> symbols)
        {
            return false;
        }

        public bool UnSub(List<string> symbols)
        {
            return false;
        }
    }
}
