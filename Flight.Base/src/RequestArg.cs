/*
 * Carries a numbered request: business type, broker name and account, an address and untyped
 * arguments.
 */
using System;
using System.Collections.Generic;

namespace Flight.Base
{
    public class RequestArg
    {
        public int ID { get; set; }

        public BusinessType Type { get; set; }

        public string BrokerName { get; set; }

        public string BrokerAccount { get; set; }

        public string Address { get; set; }

        public List<object> Args { get; set; }
    }
}
