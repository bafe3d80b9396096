/*
 * Exposes the securities currently in replay as a list.
 */
using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface.QuoteReplay
{
    public interface IQuoteReplayGettable
    {
        List<Security> GetCurrentReplaySecurities();
    }
}
