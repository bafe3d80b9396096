/*
 * Carries the securities added and the securities removed in one change notification.
 */
using Privotec.Core;
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    public class SelfStockChangedEventArgs
    {
        public IEnumerable<Security> Added { get; set; }
        public IEnumerable<Security> Removed { get; set; }
    }
}
