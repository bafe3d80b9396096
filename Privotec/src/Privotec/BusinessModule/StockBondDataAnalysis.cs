/*
 * Declares an empty argument type and a singleton that exposes a list-changed event and a
 * dictionary of security lists keyed by market.
 */
using Privotec.Core;
using Privotec.Sdk;
using System.Collections.Generic;

namespace Privotec.BusinessModule
{
    public class stocklist_changed_args
    {
    }
    public class market_future_compare_data
    {
        /// <summary>
        /// Shares the delegate type with BondLinkStock.ReceiveDataChanged.
        /// </summary>
        public event stocklist_changed_handler receive_data_changed = null;

        Dictionary<Market, List<Security>> stock_future_securites = new Dictionary<Market, List<Security>>();

        private market_future_compare_data() { }
        /// <summary>
        /// The private constructor makes this static field the only instance, created when the type
        /// is first used.
        /// </summary>
        public static market_future_compare_data instance = new market_future_compare_data();
    }
}
